/*
 * Lookup reply: an id and name, an identified flag and a country reference.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class LookupResponse
    {
        public long id { get; set; }
        public string name { get; set; }
        public bool identified { get; set; }
        public DToneCountry country { get; set; }
    }
}
