/*
 * One additional data SIM requested with an order: its type and number.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class ExtraDataSimRequest
    {
        public SimType SimType { get; set; }
        public string MSISDN { get; set; }
    }
}
