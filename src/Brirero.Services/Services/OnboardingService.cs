using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public partial class OnboardingService : BaseService, IOnboardingService
    {
    }
}
