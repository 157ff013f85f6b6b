using TorroRex.Entities.API.Models.SmsModels;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    /// <summary>
    /// Declares awaited SMS sending and an MSISDN presence check. Of the two Send overloads, only
    /// the request-model one returns a string.
    /// </summary>
    public interface ISmsService
    {
        Task<string> Send(SendSMSRequestModel request);
        Task Send(string destination, string messageBody);
        Task<bool> IsPresent(string msisdn);
    }
}
