/*
 * Asks to set a client's nationality, identified by its SematiNationalityId.
 */
namespace TorroRex.Entities.API.Models.NationalityModels
{
    public class ChangeNationalityRequest
    {
        public int ClientId { get; set; }
        public int SematiNationalityId { get; set; }
    }
}
