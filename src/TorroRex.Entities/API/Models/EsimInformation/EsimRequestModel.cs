/*
 * Request model carrying an MSISDN and an Env string.
 */
namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class EsimRequestModel
    {
        public string MSISDN { get; set; }
        public string Env { get; set; }
    }
}
