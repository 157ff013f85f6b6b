/*
 * Carries one reset token string.
 */
namespace TorroRex.Entities.API.Models.UserModels
{
    public class ResetTokenModel
    {
        public string ResetToken { get; set; }
    }
}
