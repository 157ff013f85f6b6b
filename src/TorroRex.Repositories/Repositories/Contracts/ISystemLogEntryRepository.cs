/*
 * An empty contract which, unlike the others here, does not extend IBaseRepository.
 */
namespace TorroRex.Repositories.Repositories.Contracts
{
    public interface ISystemLogEntryRepository
    {
    }
}
