/*
 * Adds the person's details to the base Semati code, message and TCN.
 */
namespace TorroRex.Entities.Database.Models.Semati.IndividualService
{
    public class IndividualServiceResponse : BaseSematiResponse
    {
        public PersonResponseModel Person { get; set; }
    }
}
