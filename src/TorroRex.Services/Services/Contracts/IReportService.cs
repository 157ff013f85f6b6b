/*
 * Declares one awaited operation that takes no arguments.
 */
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IReportService
    {
        Task SendSimOrderReportEmail();

    }
}
