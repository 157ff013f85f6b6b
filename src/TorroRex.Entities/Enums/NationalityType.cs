/*
 * Nationality kinds fixed at 1 to 5; zero names no member.
 */
namespace TorroRex.Entities.Enums
{
    public enum NationalityType
    {
        Citizen = 1,
        Resident = 2,
        CitizenClientPortal = 3,
        Visitor = 4,
        Pilgrim = 5
    }
}
