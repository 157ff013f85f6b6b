/*
 * Manages a client's saved addresses: creating and updating them inside one unit-of-work
 * transaction, reading one address, all of them or the shipping address, and soft-deleting. Create
 * and Update clean up the request, check its text fields, then look up any address the client
 * already has with the requested name to detect duplicates. Inside the transaction, the shipping
 * and national-address helpers first adjust the client's other addresses and then the mapped
 * entity is written, so all of these changes commit or roll back together. Reads and Delete call
 * the repository directly, outside any transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.AddressModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class ClientAddressService : BaseService, IClientAddressService
    {
        public readonly IClientAddressRepository _clientAddressRepository;

        public ClientAddressService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            // The repository comes from the service provider through an extension method rather
            // than from constructor injection.
            _clientAddressRepository = serviceProvider.GetClientAddressRepository();
        }

        public async Task<ClientAddressDTO> Create(int? clientId, CreateClientAddressRequest address)
        {
            // Cleanup runs before validation, so the character checks and the duplicate-name
            // lookup both see the cleaned values.
            address.CleanUpInputs();
            var validationResult = await ValidateAddressRequest(clientId, address);
            // For Create, any address the client already has under the same name counts as a
            // duplicate, whatever its id.
            if (validationResult != null)
                throw new KSAException(KSAExceptionCode.ClientAddress_DuplicatedName);

            using (var transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                uow.Begin();

                try
                {
                    // Both helpers use the same unit of work as the insert, so a failure in any of
                    // the three steps undoes the flag changes too.
                    await ResetShippingAddress(clientId.Value, address.IsDefault, uow);
                    await HandleOneNationalAddress(clientId.Value, address, uow);
                    var newAddress =
                        await uow.ClientAddressRepository.Add(SetAddress(clientId.Value, address));
                    uow.Commit();
                    return new ClientAddressDTO(newAddress);
                }
                catch (Exception)
                {
                    // Every exception, including a KSAException thrown by a helper, is replaced by
                    // FailedToCreate, and the original is not attached.
                    uow.Rollback();
                    throw new KSAException(KSAExceptionCode.ClientAddress_FailedToCreate);
                }
            }
        }

        public async Task Update(int? clientId, UpdateClientAddressRequest address)
        {
            address.CleanUpInputs();
            var addressToUpdate = await ValidateAddressRequest(clientId, address);
            // A same-name match blocks the update only when it is a different record: renaming id
            // 5 to "Home" fails if id 7 is already "Home", but passes if id 5 itself is "Home". A
            // match with an empty name never blocks.
            if (addressToUpdate != null && !string.IsNullOrEmpty(addressToUpdate.Name) &&
                addressToUpdate.Id != address.Id)
                throw new KSAException(KSAExceptionCode.ClientAddress_DuplicatedName);
            // The lookup is scoped to the client, so an id that belongs to another client is
            // reported as not found.
            var existingAddress = await _clientAddressRepository.Get(clientId.Value, address.Id);
            if (existingAddress == null)
                throw new KSAException(KSAExceptionCode.ClientAddress_AddressIDNotFound);
            using (var transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                uow.Begin();

                try
                {
                    await ResetShippingAddress(clientId.Value, address.IsDefault, uow);
                    await HandleOneNationalAddress(clientId.Value, address, uow);
                    // SetAddress builds a complete new entity, so every mapped field is
                    // overwritten and IsDeleted is set back to false.
                    await uow.ClientAddressRepository.Update(SetAddress(clientId.Value, address, address.Id));
                    uow.Commit();
                }
                catch (Exception)
                {
                    uow.Rollback();
                    throw new KSAException(KSAExceptionCode.ClientAddress_FailedToUpdate);
                }
            }
        }

        public async Task<ClientAddressDTO> Get(int? clientId, int id)
        {
            ValidateClient(clientId);
            // An id of 0 is rejected before any lookup, with the ClientAddress_EmptyName code.
            if (id == 0)
                throw new KSAException(KSAExceptionCode.ClientAddress_EmptyName);

            var clientAddress = await _clientAddressRepository.Get(clientId.Value, id);
            if (clientAddress == null)
                throw new KSAException(KSAExceptionCode.ClientAddress_AddressIDNotFound);

            return new ClientAddressDTO(clientAddress);
        }

        public async Task<IEnumerable<ClientAddressDTO>> GetAll(int? clientId)
        {
            ValidateClient(clientId);

            var clientAddresses = await _clientAddressRepository.GetAll(clientId.Value);
            // Select is deferred, so each DTO is built only when the caller enumerates the result.
            return clientAddresses.Select(x => new ClientAddressDTO(x));
        }

        public async Task<ClientAddressDTO> GetShippingAddress(int? clientId)
        {
            ValidateClient(clientId);

            var clientAddress = await _clientAddressRepository.GetShippingAddress(clientId.Value);
            if (clientAddress == null)
                throw new KSAException(KSAExceptionCode.ClientAddress_AddressIDNotFound);

            return new ClientAddressDTO(clientAddress);
        }

        public async Task Delete(int? clientId, int id)
        {
            ValidateClient(clientId);

            var address = await _clientAddressRepository.Get(clientId.Value, id);
            if (address == null)
                throw new KSAException(KSAExceptionCode.ClientAddress_AddressIDNotFound);

            // Soft delete: the row is kept, flagged and saved through the plain repository,
            // without a transaction.
            address.IsDeleted = true;
            await _clientAddressRepository.Update(address);
        }


        /// <summary>
        /// Acts only when the request is marked as default: it fetches the client's current
        /// shipping addresses and hands them to the repository's reset. A null or empty list skips
        /// that call.
        /// </summary>
        private static async Task ResetShippingAddress(int clientId, bool isShippingAddress, UnitOfWork uow)
        {
            if (isShippingAddress)
            {
                var existingAddresses = await uow.ClientAddressRepository.GetShippingAddresses(clientId);

                if (existingAddresses != null && existingAddresses.Any())
                {
                    await uow.ClientAddressRepository.ResetShippingAddress(existingAddresses);
                }
            }
        }

        private static void ValidateClient(int? clientId)
        {
            if (!clientId.HasValue)
                throw new KSAException(KSAExceptionCode.Client_NotFound);
        }

        /// <summary>
        /// Throws if the client id is missing, the request is null, or a checked field fails
        /// IsValidCharacters. AddressLine2 and ZipCode are checked only when non-empty, while the
        /// other four fields are always checked. Otherwise returns the client's address with the
        /// requested name, or null when there is none.
        /// </summary>
        private async Task<ClientAddress> ValidateAddressRequest(int? clientId, BaseClientAddressRequest address)
        {
            ValidateClient(clientId);

            if (address == null)
                throw new KSAException(KSAExceptionCode.General_DataMissing);

            if (!address.AddressLine1.IsValidCharacters())
                throw new KSAException(KSAExceptionCode.ClientAddress_InvalidAddressLine1);

            if (!string.IsNullOrEmpty(address.AddressLine2) && !address.AddressLine2.IsValidCharacters())
                throw new KSAException(KSAExceptionCode.ClientAddress_InvalidAddressLine2);

            if (!address.Name.IsValidCharacters())
                throw new KSAException(KSAExceptionCode.ClientAddress_InvalidName);

            if (!address.City.IsValidCharacters())
                throw new KSAException(KSAExceptionCode.ClientAddress_InvalidCity);

            if (!address.Province.IsValidCharacters())
                throw new KSAException(KSAExceptionCode.ClientAddress_InvalidProvince);

            if (!string.IsNullOrEmpty(address.ZipCode) && !address.ZipCode.IsValidCharacters())
                throw new KSAException(KSAExceptionCode.ClientAddress_InvalidZipcode);


            return await _clientAddressRepository.Get(clientId.Value, address.Name);
        }

        /// <summary>
        /// When the request is a national address, each national address the repository returns for
        /// the client is unflagged and updated one at a time in the same unit of work, before the
        /// new or updated address is written with the flag set.
        /// </summary>
        private static async Task HandleOneNationalAddress(int clientId, BaseClientAddressRequest address, UnitOfWork uow)
        {
            if (address.IsNationalAddress)
            {
                var existingAddresses = await uow.ClientAddressRepository.GetNationalAddresses(clientId);

                if (existingAddresses != null && existingAddresses.Any())
                {
                    foreach (var existingAddress in existingAddresses)
                    {
                        existingAddress.IsNationalAddress = false;
                        await uow.ClientAddressRepository.Update(existingAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Request fields map to differently named entity fields: AddressLine1 to Street,
        /// AddressLine2 to AddressLine4 and ZipCode to PostCode. addressId defaults to 0 for
        /// Create.
        /// </summary>
        private static ClientAddress SetAddress(int clientId, BaseClientAddressRequest address, int addressId = 0) =>
            new ClientAddress
            {
                Id = addressId,
                Name = address.Name,
                ClientId = clientId,
                AddressType = address.AddressType,
                City = address.City,
                Province = address.Province,
                Street = address.AddressLine1,
                AddressLine4 = address.AddressLine2,
                PostCode = address.ZipCode,
                IsDefault = address.IsDefault,
                IsNationalAddress = address.IsNationalAddress,
                IsDeleted = false,
            };
    }
}
