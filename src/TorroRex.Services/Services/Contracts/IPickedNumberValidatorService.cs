/*
 * Checks a chosen msisdn for a client, given by both id and Guid, against a number tier.
 */
using TorroRex.Entities.Enums;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPickedNumberValidatorService
    {
        Task Validate(string msisdn, int clientId, Guid clientGuid, NumberTiers numberTier);
    }
}
