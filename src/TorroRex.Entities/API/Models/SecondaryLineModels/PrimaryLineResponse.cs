/*
 * Returns a primary line's id and number, both supplied to the constructor.
 */
namespace TorroRex.Entities.API.Models.SecondaryLineModels
{
    public class PrimaryLineResponse
    {
        public int Id { get; set; }
        public string MSISDN { get; set; }

        public PrimaryLineResponse(int id, string msisdn)
        {
            Id = id;
            MSISDN = msisdn;
        }
    }
}
