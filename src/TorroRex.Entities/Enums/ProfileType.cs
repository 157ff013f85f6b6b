/*
 * Seven profile kinds numbered 0 to 6; NonPrivilegedWithNoKYCUpdate is the default, 0.
 */
namespace TorroRex.Entities.Enums
{
    public enum ProfileType
    {
        NonPrivilegedWithNoKYCUpdate,
        PrivilegedWithKYC,
        NonPrivilegedWithKYCUpdate,
        Base,
        MultiSim,
        Data,
        Guest
    }
}
