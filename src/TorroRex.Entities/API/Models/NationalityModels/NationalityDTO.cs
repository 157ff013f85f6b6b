/*
 * Projects a Nationality for display in one language; only ServiceLanguage.English selects NameEN,
 * and every other language value falls through to NameAR. Both the local Id and
 * SematiNationalityId are kept.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.NationalityModels
{
    public class NationalityDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int SematiNationalityId { get; set; }

        public NationalityDTO(Nationality nationality, ServiceLanguage language)
        {
            Id = nationality.Id;
            Name = language == ServiceLanguage.English ? nationality.NameEN : nationality.NameAR;
            SematiNationalityId = nationality.SematiNationalityId;
        }
    }
}
