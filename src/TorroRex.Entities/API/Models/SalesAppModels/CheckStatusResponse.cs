/*
 * Carries a status text as a single lowercase-named field.
 */
namespace TorroRex.Entities.API.Models.SalesAppModels
{
    public class CheckStatusResponse
    {
        public string status { get; set; }
    }
}
