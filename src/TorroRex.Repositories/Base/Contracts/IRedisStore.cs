/*
 * Declares an empty store contract; implementers need supply no members.
 */
namespace TorroRex.Repositories.Base.Contracts
{
    public interface IRedisStore
    {
    }
}
