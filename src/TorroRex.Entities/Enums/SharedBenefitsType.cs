/*
 * Shared benefit kinds 1 to 4; LocalMinutes is another name for 3.
 */
namespace TorroRex.Entities.Enums
{
    public enum SharedBenefitsType
    {
        Data = 1,
        SocialMedia = 2,
        LocalMinute = 3,
        SMS = 4,
        LocalMinutes = LocalMinute
    }
}
