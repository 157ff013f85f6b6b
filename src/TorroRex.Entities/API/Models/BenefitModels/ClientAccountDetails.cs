/*
 * Holds the result of a balance check. The caller decides sufficiency and the coin kind, and the
 * constructor reads the coin total from the account's free units.
 */
using System.Linq;
using TorroRex.Entities.API.Models.HuaweiModels;

namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class ClientAccountDetails
    {
        public string PhoneNumber { get; set; }
        public bool IsSufficientAmount { get; set; }
        public bool IsBlueGigaCoin { get; set; }
        public decimal? TotalGigacoinsAmount { get; set; }
        public bool ClientHasEnoughFunds => IsSufficientAmount;

        public ClientAccountDetails(AccountBalanceAndFreeUnitDTO response, string phoneNumber, bool isSufficientAmount, bool isBlueGigaCoin)
        {
            PhoneNumber = phoneNumber;
            IsSufficientAmount = isSufficientAmount;
            IsBlueGigaCoin = isBlueGigaCoin;
            // Takes the first free unit whose TypeId matches the fixed id for the chosen coin
            // kind. A null response, no free units or no match leaves the total null.
            TotalGigacoinsAmount = response?.FreeUnit?.FirstOrDefault(f => f.TypeId == (isBlueGigaCoin ? "C_10000176" : "C_60001"))?.UnusedAmount;
        }
    }
}
