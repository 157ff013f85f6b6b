/*
 * Screening by Number (1) or Country (2); zero names neither.
 */
namespace TorroRex.Entities.Enums
{
    public enum ScreeningType
    {
        Number = 1,
        Country = 2
    }
}
