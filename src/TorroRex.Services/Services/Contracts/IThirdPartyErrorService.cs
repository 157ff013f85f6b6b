/*
 * An empty service contract: implementing it requires no members at all.
 */
namespace TorroRex.Services.Services.Contracts
{
    public interface IThirdPartyErrorService
    {
    }
}
