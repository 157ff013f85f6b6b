/*
 * Pairs a list of free units with one set of account details. The list starts empty, but the
 * two-argument constructor replaces it with whatever it is given, null included.
 */
using System.Collections.Generic;
using TorroRex.Entities.Database.Models.AccountServices;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AccountBalanceAndFreeUnitDTO
    {
        public List<AccountFreeUnitDTO> FreeUnit { get; set; } = new List<AccountFreeUnitDTO>();
        public AccountDetailsDTO AccountDetails { get; set; }

        public AccountBalanceAndFreeUnitDTO()
        {
        }

        public AccountBalanceAndFreeUnitDTO(List<AccountFreeUnitDTO> freeUnit, AccountDetailsDTO accountDetails)
        {
            FreeUnit = freeUnit;
            AccountDetails = accountDetails;
        }

        public AccountBalanceAndFreeUnitDTO(QueryBalanceAndFreeUnitRspMsg response, Dictionary<SettingsType, string> settings, bool isHybrid)
        {
            // Fills only the account details, passing false so that remaining credit is never
            // added to the total. FreeUnit stays the empty list.
            AccountDetails = new AccountDetailsDTO(response, settings, isHybrid, false);
        }
    }
}
