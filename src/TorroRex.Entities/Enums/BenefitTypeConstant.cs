/*
 * Benefit kinds fixed at 1 to 4, so a zero value names none.
 */
namespace TorroRex.Entities.Enums
{
    public enum BenefitTypeConstant
    {
        Data = 1,
        Minutes = 2,
        SMS = 3,
        SocialMedia = 4
    }
}
