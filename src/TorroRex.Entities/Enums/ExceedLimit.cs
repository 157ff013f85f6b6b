/*
 * One member carrying a number: UserFailedLoginAttempt equals 3; zero names nothing.
 */
namespace TorroRex.Entities.Enums
{
    public enum ExceedLimit
    {
        UserFailedLoginAttempt = 3
    }
}
