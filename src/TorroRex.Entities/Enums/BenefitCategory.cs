/*
 * Six benefit categories numbered 0 to 5; General is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum BenefitCategory
    {
        General,
        Entertainment,
        Food,
        Shopping,
        Travel,
        Sports
    }
}
