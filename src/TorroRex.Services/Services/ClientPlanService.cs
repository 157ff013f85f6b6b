/*
 * Inserts or updates the CurrentClientPlan row for a phone number with a new offering id. The
 * expiry and effective dates come from a Huawei free-unit lookup and are converted by
 * ConversionHelper. UpdateClientCurrentPlan catches every failure, logs it and reports it as
 * false. UpdateCurrentClientPlan lets exceptions propagate, returns the saved entity and
 * substitutes constant dates when the lookup gives none.
 */
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.AccountServices;
using TorroRex.Repositories.Repositories;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class ClientPlanService : BaseService, IClientPlanService
    {
        private readonly ICurrentClientPlanRepository _clientPlanRepository;
        private readonly IAccountHuaweiService _accountHuaweiService;
        public ClientPlanService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _clientPlanRepository = serviceProvider.GetCurrentClientPlanRepository();
            _accountHuaweiService = serviceProvider.GetAccountHuaweiService();
        }

        /// <summary>
        /// The validation throw sits inside the try, so missing input also yields false rather than
        /// an exception. Callers cannot tell bad input from a repository or lookup failure except
        /// through the log.
        /// </summary>
        public async Task<bool> UpdateClientCurrentPlan(string msisdn, string offeringId)
        {
            try 
            {
                // Validation
                if (string.IsNullOrEmpty(msisdn) || string.IsNullOrEmpty(offeringId))
                    throw new KSAException(KSAExceptionCode.General_DataMissing);

                // Get Data
                var currentPlan = await _clientPlanRepository.GetClientPlanByPhoneNumber(msisdn);
                // The lookup result may be null. The `?.` then passes null date strings to the
                // converter instead of failing here.
                var huaweiFreeUnitResult = await _accountHuaweiService.GetFreeUnitByPhoneNUmberAndOfferingId(msisdn, offeringId);

                // Set Data
                if (currentPlan == null)
                {
                    // No row exists for this msisdn, so one is inserted with AddedDate set.
                    // ModifiedDate is left unset on a new row.
                    await _clientPlanRepository.Add(new CurrentClientPlan
                    {
                        MSISDN = msisdn,
                        OfferingId = offeringId,
                        AddedDate = DateTime.Now,
                        ExpiryDate = ConversionHelper.ConvertHuaweiDateToDateTime(huaweiFreeUnitResult?.ExpireDate),
                        EffectiveDate = ConversionHelper.ConvertHuaweiDateToDateTime(huaweiFreeUnitResult?.EffectiveDate)
                    });
                } 
                else
                {
                    // The existing row is changed in place and keeps its original AddedDate. Only
                    // the offering, the modification time and both dates are replaced.
                    currentPlan.OfferingId = offeringId;
                    currentPlan.ModifiedDate = DateTime.Now;
                    currentPlan.ExpiryDate = ConversionHelper.ConvertHuaweiDateToDateTime(huaweiFreeUnitResult?.ExpireDate);
                    currentPlan.EffectiveDate = ConversionHelper.ConvertHuaweiDateToDateTime(huaweiFreeUnitResult?.EffectiveDate);
                    await _clientPlanRepository.Update(currentPlan);
                }

                return true;
            }
            catch (Exception error) 
            {
                // Only the exception message is logged, not its stack trace.
                _log.LogError($"Failed add or update current client plan for phone number : {msisdn} and OfferingID: {offeringId} , Error : {error.Message}.");
                return false;
            }
        }

        /// <summary>
        /// Unlike UpdateClientCurrentPlan, this method does not catch anything, so validation,
        /// lookup and repository errors all reach the caller.
        /// </summary>
        public async Task<CurrentClientPlan> UpdateCurrentClientPlan(string msisdn, string offeringId,string suppOfferingId)
        {
            if (string.IsNullOrEmpty(msisdn) || string.IsNullOrEmpty(offeringId))
                throw new KSAException(KSAExceptionCode.General_DataMissing);

            var currentPlan = await _clientPlanRepository.GetClientPlanByPhoneNumber(msisdn);
            // This lookup also takes the supplementary offering id, which is used only here.
            var huaweiFreeUnitResult = await _accountHuaweiService.GetFreeUnitByPhoneNumberAndOfferingId(msisdn, offeringId, suppOfferingId);

            if (currentPlan == null)
            {
                // When the lookup result is null or lacks a date, the OldExpiryDate or
                // OldEffectiveDate constant is converted instead. The stored dates are therefore
                // filled from those constants.
                var newPlan = new CurrentClientPlan
                {
                    MSISDN = msisdn,
                    OfferingId = offeringId,
                    AddedDate = DateTime.Now,
                    ExpiryDate = ConversionHelper.ConvertHuaweiDateToDateTime(huaweiFreeUnitResult?.ExpireDate ?? UpdateSubscriberPlanConstants.SharedBenefits.OldExpiryDate),
                    EffectiveDate = ConversionHelper.ConvertHuaweiDateToDateTime(huaweiFreeUnitResult?.EffectiveDate ?? UpdateSubscriberPlanConstants.SharedBenefits.OldEffectiveDate)
                };
                // Returns whatever the repository's Add hands back for the new plan.
                return await _clientPlanRepository.Add(newPlan);
            }
            else
            {
                currentPlan.OfferingId = offeringId;
                currentPlan.ModifiedDate = DateTime.Now;
                currentPlan.ExpiryDate = ConversionHelper.ConvertHuaweiDateToDateTime(huaweiFreeUnitResult?.ExpireDate ?? UpdateSubscriberPlanConstants.SharedBenefits.OldExpiryDate);
                currentPlan.EffectiveDate = ConversionHelper.ConvertHuaweiDateToDateTime(huaweiFreeUnitResult?.EffectiveDate ?? UpdateSubscriberPlanConstants.SharedBenefits.OldEffectiveDate);
                await _clientPlanRepository.Update(currentPlan);
                // Returns the same instance that was just updated.
                return currentPlan;
            }
        }
    }
}
