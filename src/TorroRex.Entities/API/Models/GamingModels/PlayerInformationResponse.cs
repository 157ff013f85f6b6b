/*
 * Gathers a player's view. The client Id and phone number come from the basic profile, and the
 * total gigacoins come from the account details. The game history and an IsBlueId flag are added.
 * The client must not be null. A null account details object leaves TotalGigacoinsAmount null. A
 * null history becomes an empty list rather than null.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.API.Models.BenefitModels;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.GamingModels
{
    public class PlayerInformationResponse
    {
        public int ClientId { get; set; }
        public string PhoneNumber { get; set; }
        public decimal? TotalGigacoinsAmount { get; set; }
        public IEnumerable<GamePayment> GameHistory { get; set; }
        public bool IsBlueId { get; set; }

        public PlayerInformationResponse(BasicProfileData client, ClientAccountDetails accountDetails, IEnumerable<GamePayment> gameHistory, bool isBlueId)
        {
            ClientId = client.Id;
            PhoneNumber = client.PhoneNumber;
            TotalGigacoinsAmount = accountDetails?.TotalGigacoinsAmount;
            GameHistory = gameHistory?.ToList() ?? new List<GamePayment>();
            IsBlueId = isBlueId;
        }
    }
}
