/*
 * Stores device records keyed by token, each tied to a client, a device type and a current
 * version. Create works as an upsert by token: it ignores empty or "none" tokens, returns a
 * matching live record without writing, rewrites and restores a record it finds for the token, and
 * inserts only when no record has that token. The list reads and Create log any exception and
 * rethrow it unchanged. DeleteByToken looks the record up first and reports false when the token
 * is unknown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Entities.API.Models.Base;
using TorroRex.Entities.API.Models.ClientDeviceDetailsModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Repositories;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class ClientDeviceDetailsService : BaseService, IClientDeviceDetailsService
    {
        private readonly IClientDeviceDetailsRepository _clientDeviceDetailsRepository;

        public ClientDeviceDetailsService(IServiceProvider services, IMemoryCache memoryCache) : base(services, memoryCache)
        {
            _clientDeviceDetailsRepository = services.GetClientDeviceDetailsRepository();
        }

        #region Get

        public async Task<ClientDeviceDetails> Get(int id)
        {
            // Looks up by primary key and returns the entity itself, not a DTO, unlike the other
            // reads.
            return await _clientDeviceDetailsRepository.Find(id);
        }

        public async Task<BaseListResponse<ClientDeviceDetailsDto>> GetByClientId(int? clientId)
        {
            try
            {
                // A null clientId makes .Value throw InvalidOperationException, which is logged
                // and rethrown like any repository error.
                var deviceList = await _clientDeviceDetailsRepository.GetByClientId(clientId.Value);
                return new BaseListResponse<ClientDeviceDetailsDto>(deviceList.Select(x => new ClientDeviceDetailsDto(x)));
            }
            catch (Exception e)
            {
                _log.LogError(e, "Unexpected error in ClientDeviceDetails - GetByClientId : , error {error}", e.Message);
                throw;
            }
        }

        public async Task<BaseListResponse<ClientDeviceDetailsDto>> GetAll()
        {
            try
            {
                var response = await _clientDeviceDetailsRepository.GetAllClientDeviceDetails();
                return new BaseListResponse<ClientDeviceDetailsDto>(response.Select(x => new ClientDeviceDetailsDto(x)));
            }
            catch (Exception e)
            {
                _log.LogError(e, "Unexpected error in ClientDeviceDetails - GetAll : , error {error}", e.Message);
                throw;
            }
        }

        #endregion

        #region Create

        public async Task<ClientDeviceDetailsDto> Create(ClientDeviceDetailsRequest request)
        {
            try
            {
                // The token is lowercased and trimmed before comparing, so " None " also matches.
                // A null return means nothing was stored.
                if (string.IsNullOrEmpty(request.Token) || request.Token.ToLower().Trim().Equals("none"))
                {
                    return null;
                }
                var clientDeviceDb = await _clientDeviceDetailsRepository.GetByToken(request.Token);
                // If client, token, device type and version all match and the record is not
                // deleted, it is returned without a database write.
                if (clientDeviceDb?.ClientId == request.ClientId && clientDeviceDb?.Token == request.Token && clientDeviceDb?.DeviceType == request?.DeviceType && clientDeviceDb?.CurrentVersion == request.CurrentVersion && !clientDeviceDb.IsDeleted)
                    return new ClientDeviceDetailsDto(clientDeviceDb);

                if (clientDeviceDb != null)
                {

                    // The token stays with its record: a token seen with a new client moves to
                    // that client, and setting IsDeleted to false revives a deleted record.
                    clientDeviceDb.ClientId = request.ClientId;
                    clientDeviceDb.DeviceType = request.DeviceType;
                    clientDeviceDb.CurrentVersion = request.CurrentVersion;
                    clientDeviceDb.IsDeleted = false;
                    await _clientDeviceDetailsRepository.Update(clientDeviceDb);
                    return new ClientDeviceDetailsDto(clientDeviceDb);
                }
                return await CreateDeviceDetails(request);
            }
            catch (Exception e)
            {
                _log.LogError(e, "Unexpected error in ClientDeviceDetails - create : , error {error}", e.Message);
                throw;
            }
        }

        private async Task<ClientDeviceDetailsDto> CreateDeviceDetails(ClientDeviceDetailsRequest request)
        {
            // Only these four fields are set; the rest keep their defaults.
            var clientDeviceDetails = new ClientDeviceDetails
            {
                Token = request.Token,
                ClientId = request.ClientId,
                DeviceType = request.DeviceType,
                CurrentVersion = request.CurrentVersion
            };
            var clientDeviceDetailsResponse = await _clientDeviceDetailsRepository.Add(clientDeviceDetails);

            return new ClientDeviceDetailsDto(clientDeviceDetailsResponse);
        }

        #endregion

        #region Delete
        public async Task<bool> DeleteByToken(string token)
        {
            var record = await _clientDeviceDetailsRepository.GetByToken(token);
            // Short-circuits on an unknown token, returning false without calling the repository
            // delete; otherwise returns the repository's result.
            return record != null && await _clientDeviceDetailsRepository.DeleteByToken(record);
        }
        #endregion
    }
}
