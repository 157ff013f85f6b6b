/*
 * Same projection as NationalityDTO but keyed differently: Id here holds SematiNationalityId, not
 * the local row id, so the Id values of the two DTOs differ.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.NationalityModels
{
    public class SematiNationalityDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public SematiNationalityDTO(Nationality nationality, ServiceLanguage language)
        {
            Id = nationality.SematiNationalityId;
            Name = language == ServiceLanguage.English ? nationality.NameEN : nationality.NameAR;
        }
    }
}
