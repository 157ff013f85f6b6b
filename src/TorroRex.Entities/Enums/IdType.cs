/*
 * Identity document kinds fixed at 1 to 5; zero names no member.
 */
namespace TorroRex.Entities.Enums
{
    public enum IdType
    {
        Id = 1,
        Iqama = 2,
        Passport = 3,
        Citizen = 4,
        Borrower = 5
    }
}
