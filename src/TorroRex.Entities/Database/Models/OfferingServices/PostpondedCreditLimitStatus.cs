/*
 * The states of a PostpondedCreditLimit row; new rows start at New (0).
 */
namespace TorroRex.Entities.Database.Models.OfferingServices
{
    public enum PostpondedCreditLimitStatus
    {
        New = 0,
        Posted = 1,
        Error = 2
    }
}
