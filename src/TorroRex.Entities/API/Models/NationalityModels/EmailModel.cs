/*
 * Request body carrying a single email address string.
 */
namespace TorroRex.Entities.API.Models.NationalityModels
{
    public class EmailModel
    {
        public string Email { get; set; }
    }
}
