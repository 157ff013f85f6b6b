/*
 * Carries the MSISDN of a line. CleanUpInputs trims it and keeps a null value null.
 */
namespace TorroRex.Entities.API.Models.GamingModels
{
    public class SwitchLineRequest
    {
        public string MSISDN { get; set; }

        public void CleanUpInputs()
        {
            MSISDN = MSISDN?.Trim();
        }
    }
}
