/*
 * Groups voucher products returned for one country ISO code and provider code.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.DingModels
{
    public class VouchersResponseDto
    {
        public string CountryIso { get; set; }
        public string ProviderCode { get; set; }
        public List<DingProductDto> Vouchers { get; set; }
    }
}
