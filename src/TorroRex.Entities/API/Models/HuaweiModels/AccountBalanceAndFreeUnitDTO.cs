using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AccountBalanceAndFreeUnitDTO
    {
        public List<AccountFreeUnitDTO> FreeUnit { get; set; }
    }
}
