/*
 * Nationality lookups by local id, by a separate external id and as a default, plus reading and
 * changing a client's nationality keyed by email address.
 */
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.NationalityModels;
using TorroRex.Entities.API.WebParams.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface INationalityService
    {
        Task<BaseListResponse<NationalityDTO>> GetAll(MobileNationalityParameters parameters, ServiceLanguage language);
        Task<Nationality> Get(int id);
        Task<Nationality> GetBySematiNationalityId(int sematiNationalityId);
        Task<Nationality> GetDefaultNationality();
        Task<SematiNationalityDTO> GetClientCurrentNationality(string clientEmail);
        /// <summary>
        /// The external nationality id is nullable and is passed together with an iqama id string.
        /// </summary>
        Task UpdateNationality(string clientEmail, int? sematiNationalityId, string iqamaId);
    }
}
