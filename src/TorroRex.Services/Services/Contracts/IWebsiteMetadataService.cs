/*
 * A contract for website metadata records: create, read one by id, update, delete, page through
 * them and count totals with shared web parameters, plus a list built for one service language.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.WebsiteMetadataModels;
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IWebsiteMetadataService
    {
        Task<WebsiteMetadataDTO> Create(CreateWebsiteMetadataRequest request);
        Task Delete(int id);
        Task<WebsiteMetadataDTO> Get(int id);
        Task<BaseListResponse<WebsiteMetadataDTO>> GetAll(WebParameters parameters);
        Task<BaseListResponse<WebsiteMetadataView>> GetMetadataList(ServiceLanguage language);
        Task<Entities.API.Models.Base.TotalsBase> GetTotals(WebParameters parameters);
        Task Update(UpdateWebsiteMetadataRequest request);
    }
}
