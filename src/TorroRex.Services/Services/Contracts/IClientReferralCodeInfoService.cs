/*
 * Declares uploading a referral-code file as an IFormFile, which returns string key-value pairs,
 * and reading an integer discount percentage for an msisdn and primary offering id.
 */
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IClientReferralCodeInfoService
    {
        Task<List<KeyValuePair<string, string>>> Upload(IFormFile file);
        Task<int> GetDiscountPercentage(string msisdn, string primaryOfferingId);
    }
}
