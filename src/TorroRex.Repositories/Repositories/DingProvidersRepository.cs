using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Repositories.Repositories
{
    // Registered by ConfigureServices; nothing calls a member of it yet.
    public class DingProvidersRepository : IDingProvidersRepository
    {
    }
}
