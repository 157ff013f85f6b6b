/*
 * Request body naming the chosen plan, an optional secondary plan, a number tier and the selected
 * MSISDN.
 */
namespace TorroRex.Entities.API.Models.EContractModels
{
    public class FormEContractRequest
    {
        public int SelectedPlanId { get; set; }
        public int? SecondaryPlanId { get; set; }
        public TorroRex.Entities.Enums.NumberTiers SelectedNumberCategory { get; set; }
        public string SelectedMsisdn { get; set; }
    }
}
