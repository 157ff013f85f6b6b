/*
 * Contract each e-mail strategy implements for its data type: build the subject and HTML body per
 * language, then send either to a recipient of the strategy's choosing or to a given address list.
 */
using System.Threading.Tasks;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Strategies.Email
{
    public interface IEmailSendingStrategy<T>
    {
        string GetContent(ServiceLanguage language, T emailData);
        string Subject(ServiceLanguage language, T emailData);
        Task Send(ServiceLanguage language, T emailData);
        Task Send(ServiceLanguage language, T emailData, string[] emails);
    }
}
