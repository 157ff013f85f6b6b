/*
 * A single asynchronous call that requests number porting for a phone number.
 */
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IHuaweiPortabilityService
    {
        Task RequestNumberPorting(string phoneNumber);
    }
}
