/*
 * Packs a created complaint's Tcn and rating with the client's full name in one language.
 */
using TorroRex.Common.Configuration;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.TCC
{
    public class MobileCreateTCCDTO
    {
        public string Tcn { get; set; }
        public int Rating { get; set; }
        public string ClientName { get; set; }

        public MobileCreateTCCDTO(string tcn, int rating, Client client, TCCConfigSettings config, ServiceLanguage language)
        {
            Tcn = tcn;
            Rating = rating;
            // English joins FirstName and LastName; any other language joins the AR pair. With a
            // null client the string is " ", which Trim turns into an empty string.
            ClientName = language == ServiceLanguage.English ? $"{client?.FirstName} {client?.LastName}".Trim() : $"{client?.FirstNameAR} {client?.LastNameAR}".Trim();
        }
    }
}
