/*
 * Links a SematiNationalityId to a nationality whose id is given as a string.
 */
namespace TorroRex.Entities.API.Models.NationalityModels
{
    public class ChangeSematiNationalityRequest
    {
        public int SematiNationalityId { get; set; }
        public string NationalityId { get; set; }
    }
}
