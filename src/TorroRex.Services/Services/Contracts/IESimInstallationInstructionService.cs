/*
 * Defines create, update, read and delete calls for eSIM installation instructions, plus a lookup
 * that returns a single page response for one device type and service language.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ESimInstallationInstructionModels;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IESimInstallationInstructionService
    {
        /// <summary>
        /// The user id is nullable, so Create can be called without supplying one; Update takes the
        /// same nullable id.
        /// </summary>
        Task<ESimInstallationInstructionResponse> Create(CreateESimInstallationInstructionRequestDTO request, int? userId);
        Task<ESimInstallationInstructionResponse> Update(UpdateESimInstallationInstructionRequestDTO request, int? userId);
        Task<BaseListResponse<ESimInstallationInstructionResponse>> GetAll();
        Task<ESimInstallationInstructionResponse> GetById(int id);
        Task<ESimInstallationInstructionPageResponse> GetByDeviceType(DeviceType deviceType, ServiceLanguage language);
        Task Delete(int id);

    }
}
