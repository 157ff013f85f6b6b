/*
 * One report option built from a ticket path, pairing the path id with a count.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EtisalModels.GetAllTTPaths
{
    public class AllReports
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public int Count { get; set; }

        public AllReports(GetAllTTPathsResponse path, int count, ServiceLanguage language)
        {
            Id = path.Id;
            // Key always uses the English SubRequest1, while Value switches between SubRequest2
            // and SubRequest2Ar by language.
            Key = path.SubRequest1;
            Value = language == ServiceLanguage.English ? path.SubRequest2 : path.SubRequest2Ar;
            Count = count;
        }
    }
}
