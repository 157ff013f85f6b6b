/*
 * Declares one asynchronous call that submits a CreateContactUsRequest and returns no value.
 */
using TorroRex.Entities.API.Models.ContactUsModels.Requests;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IContactUsService
    {
        Task SubmitRequest(CreateContactUsRequest request);
    }
}
