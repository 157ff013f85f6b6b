/*
 * Drives the steps on the Huawei backend that attach a junior line to a parent line and later
 * detach it. Each single-operation method strips the country code from the numbers it gets. It
 * then builds a message with HuaweiMessageBuilder, posts it, and throws RequestFailed when no
 * response comes back. SubscribeToJunior and UnSubscribeFromJunior are batch runs over every
 * JuniorBlueLog record not yet marked Success. They move each record through a fixed chain of
 * steps and save Step and Status after every remote call, so a later run carries on from the last
 * saved step.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OfferModels.Requests;
using TorroRex.Entities.Database.Models.XMLResponses.BlueServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;

namespace TorroRex.Services.Services
{
    public class BlueHuaweiService : BaseHuaweiService, IBlueHuaweiService
    {
        private readonly ISubscriberHuaweiService _subscriberHuaweiService;
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        /// <summary>
        /// Holds the per-record progress (Step and Status) that the two batch methods read and
        /// update.
        /// </summary>
        private readonly IJuniorBlueLogRepository _juniorBlueLogRepository;

        public BlueHuaweiService(IServiceProvider serviceProvider, IMemoryCache memoryCache, IHttpContextAccessor httpContextAccessor)
            : base(serviceProvider, memoryCache, httpContextAccessor)
        {
            _subscriberHuaweiService = serviceProvider.GetSubscriberHuaweiService();
            _juniorBlueLogRepository = serviceProvider.GetJuniorBlueLogRepository();
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
        }

        public async Task<string> AddingSupplimitryOffer(string msisdn, string offerId)
        {
            // Null or empty numbers skip the country-code removal and are passed on unchanged.
            if (!string.IsNullOrEmpty(msisdn))
            {
                msisdn = msisdn.RemoveCountryCode();
            }

            ChangeOfferingRequest requestModel = new ChangeOfferingRequest()
            {
                PhoneNumber = msisdn,
                NewOfferId = offerId
            };

            // The offer change is delegated to the offering service rather than posted here. The
            // request is built from the stripped number and the new offer id, with the other
            // arguments passed as fixed values.
            object subscribeResultTemp =
                await _offeringHuaweiService.ChangeSupplementaryMainOffering(new ChangeSupplementaryOfferingRequest(requestModel, false, null),
                    50, false);
            // A null result from the offering service is turned into a RequestFailed error, so
            // callers get either a string or an exception.
            if (subscribeResultTemp == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed);
            }

            return subscribeResultTemp.ToString();
        }

        public async Task<string> AddOrModifySharedBenifits(string msisdn, string desMsisdn, string freeUnitOfferId, string freeUnitType, string measureUnit)
        {
            if (!string.IsNullOrEmpty(msisdn))
            {
                msisdn = msisdn.RemoveCountryCode();
            }
            if (!string.IsNullOrEmpty(desMsisdn))
            {
                desMsisdn = desMsisdn.RemoveCountryCode();
            }

            // Posted to the BcServices endpoint with the message that modifies the resource
            // relation between the two lines for the given free-unit offer, type and measure unit.
            string response = await PostBlue<RscRelation_Rsp, RscRelationRspMsg>(
                            "services/BcServices",
                            HuaweiMessageBuilder.ModifyRscRelationMessage(msisdn, desMsisdn, freeUnitOfferId, freeUnitType, measureUnit),
                            "1", cdr: false, false, false);

            if (response == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed);
            }

            return response.ToString();
        }

        public async Task<string> DeleteSharedBenifits(string parentMsisdn, string jouniorMsisdn, string freeUnitType)
        {
            if (!string.IsNullOrEmpty(parentMsisdn))
            {
                parentMsisdn = parentMsisdn.RemoveCountryCode();
            }
            if (!string.IsNullOrEmpty(jouniorMsisdn))
            {
                jouniorMsisdn = jouniorMsisdn.RemoveCountryCode();
            }
            // Uses the same BcServices endpoint as AddOrModifySharedBenifits, but sends the delete
            // message, which names only the two lines and the free-unit type.
            string response = await PostBlue<DeleteRscRelation_Rsp, DeleteRscRelationRspMsg>(
                            "services/BcServices",
                            HuaweiMessageBuilder.DeleteRscRelationMessage(parentMsisdn, jouniorMsisdn, freeUnitType),
                            "1", cdr: false, false, false);

            if (response == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed);
            }

            return response.ToString();
        }

        public async Task<string> AddFNFNum(string parentMsisdn, string jouniorMsisdn, BlueGroupOperationType operationType)
        {
            if (!string.IsNullOrEmpty(parentMsisdn))
            {
                parentMsisdn = parentMsisdn.RemoveCountryCode();
            }
            if (!string.IsNullOrEmpty(jouniorMsisdn))
            {
                jouniorMsisdn = jouniorMsisdn.RemoveCountryCode();
            }

            // One method covers both joining and leaving: the group and offering ids come from
            // configuration, and the operation type is sent as its integer value, Subscription
            // when attaching and Cancellation when detaching.
            string response = await SendPostRequestWithJsonRsp<FNFGroup_Rsp, FNFGroupRspMsg>("apiaccess/FNFServices/FNFServices", HuaweiMessageBuilder.ChangeFNFNumMessage(parentMsisdn, jouniorMsisdn, _config.Huawei.FNFGroupId, _config.Huawei.FNFOfferingId, (int)operationType),
                 "2", cdr: false, false, false);

            if (response == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed);
            }

            return response;
        }

        public async Task<string> ManagePaymentRelation(string parentMsisdn, string jouniorMsisdn, BluePaymentRelationOperationType actionype)
        {
            if (!string.IsNullOrEmpty(parentMsisdn))
            {
                parentMsisdn = parentMsisdn.RemoveCountryCode();
            }
            if (!string.IsNullOrEmpty(jouniorMsisdn))
            {
                jouniorMsisdn = jouniorMsisdn.RemoveCountryCode();
            }

            // The payment relation is keyed by the parent's account id, so the parent subscriber
            // is looked up first; only the junior is sent as a number.
            var subInfo = await _subscriberHuaweiService.QuerySubInfo(parentMsisdn);

            string response = await SendPostRequestWithJsonRsp<PaymentRelation_Rsp, PaymentRelationRspMsg>("apiaccess/SubscriberServices/SubscriberServices", HuaweiMessageBuilder.ChangePaymentRelationMessage(subInfo.Subscriber.AcctId, jouniorMsisdn, (int)actionype),
                 "2", cdr: false, false, false);

            if (response == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei.RequestFailed);
            }

            return response;
        }

        public async Task SubscribeToJunior()
        {
            // Each record can run several steps in one pass. Every step waits one second before
            // its remote call, so a record that goes from AccountCreated to Completed spends at
            // least four seconds in delays, and records are handled one after another.
            _logger.LogTrace($"****** Start Process  {nameof(SubscribeToJunior)} Service ******");

            // Records in Failure or Pending are picked up again, which lets a failed record be
            // retried from the step it last saved.
            var juniors = await _juniorBlueLogRepository.ExcludeStatus(
                BlueFlowStatus.Success);

            foreach (JuniorBlueLog record in juniors)
            {
                Exception exception = null;
                try
                {
                    //Account Created Step
                    if (record.Step == BlueAccountStep.AccountCreated && record.Status == BlueFlowStatus.Processing)
                    {
                        _logger.LogTrace($"****** Process  {nameof(SubscribeToJunior)} Service | AccountCreated ******");

                        await Task.Delay(1000);

                        await AddFNFNum(record.ParentMsisdn, record.JuniorMsisdn, BlueGroupOperationType.Subscription);
                        // Step and Status are saved right after each remote call succeeds, so a
                        // failure in a later step does not repeat the calls that already worked.
                        record.Step = BlueAccountStep.GroupCreated;
                        record.Status = BlueFlowStatus.Pending;
                        await _juniorBlueLogRepository.Update(record);

                        _logger.LogTrace($"****** GroupCreated  Successfully ******");
                    }

                    //FNF Num Created Step
                    if (record.Step == BlueAccountStep.GroupCreated)
                    {
                        _logger.LogTrace($"****** Process  {nameof(SubscribeToJunior)} Service | GroupCreated ******");

                        await Task.Delay(1000);

                        await ManagePaymentRelation(record.ParentMsisdn, record.JuniorMsisdn, BluePaymentRelationOperationType.Create);
                        record.Step = BlueAccountStep.PaymentRelationCreated;
                        record.Status = BlueFlowStatus.Pending;
                        await _juniorBlueLogRepository.Update(record);

                        _logger.LogTrace($"****** PaymentRelationCreated  Successfully ******");
                    }

                    //Payment Relation Created Step
                    if (record.Step == BlueAccountStep.PaymentRelationCreated)
                    {
                        _logger.LogTrace($"****** Process  {nameof(SubscribeToJunior)} Service | PaymentRelationCreated ******");

                        await Task.Delay(1000);

                        await AddOrModifySharedBenifits(record.ParentMsisdn, record.JuniorMsisdn, _config.Huawei.FNFOfferId, _config.General.GigaCoinTypeId, _config.BlueConfig.BlueUnitMeasure);
                        record.Step = BlueAccountStep.BenifitSharedCreated;
                        record.Status = BlueFlowStatus.Pending;
                        await _juniorBlueLogRepository.Update(record);

                        _logger.LogTrace($"****** BenifitSharedCreated  Successfully/ Package Activated ******");
                    }

                    //Create Supplimitry offer Step
                    if (record.Step == BlueAccountStep.BenifitSharedCreated)
                    {
                        _logger.LogTrace($"****** Process  {nameof(SubscribeToJunior)} Service | AddingSupplimitryOffer ******");

                        await Task.Delay(1000);

                        await AddingSupplimitryOffer(record.JuniorMsisdn, _config.Huawei.JuniorSubOfferId);
                        // Only this last step sets Status Success, which removes the record from
                        // later runs.
                        record.Step = BlueAccountStep.Completed;
                        record.Status = BlueFlowStatus.Success;
                        await _juniorBlueLogRepository.Update(record);

                        _logger.LogTrace($"****** AddingSupplimitryOffer  Successfully/ Package Activated ******");
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                if (exception != null)
                {
                    _logger.LogError("****** error | " + exception.Message + " ******");
                    // A failure during the AccountCreated step leaves Status at Processing, so the
                    // record is not marked Failure and that step is tried again on the next run.
                    // Failures in any later step set Failure but keep the saved Step, so the next
                    // run resumes from there.
                    if (record.Status != BlueFlowStatus.Processing)
                    {
                        record.Status = BlueFlowStatus.Failure;
                        await _juniorBlueLogRepository.Update(record);
                    }
                }
            }
        }

        public async Task UnSubscribeFromJunior()
        {
            _logger.LogTrace($"****** Start Process  {nameof(UnSubscribeFromJunior)} Service ******");

            // Uses the same Success filter as SubscribeToJunior. Only records whose Step is
            // CancelRequest or one of the cancel steps match a branch below; the others are left
            // untouched.
            var juniors = await _juniorBlueLogRepository.ExcludeStatus(
                BlueFlowStatus.Success);
            foreach (JuniorBlueLog record in juniors)
            {
                try
                {
                    //Account CancelRequest Step
                    if (record.Step == BlueAccountStep.CancelRequest)
                    {
                        _logger.LogTrace($"****** Process  {nameof(SubscribeToJunior)} Service | Removed ******");

                        await Task.Delay(1000);

                        await DeleteSharedBenifits(record.ParentMsisdn, record.JuniorMsisdn, _config.General.GigaCoinTypeId);
                        record.Step = BlueAccountStep.BenifitSharedCanceled;
                        record.Status = BlueFlowStatus.Pending;
                        await _juniorBlueLogRepository.Update(record);

                        _logger.LogTrace($"****** BenifitSharedCanceled Successfully ******");
                    }

                    //Benefit Shared Canceled
                    if (record.Step == BlueAccountStep.BenifitSharedCanceled)
                    {
                        _logger.LogTrace($"****** Process  {nameof(SubscribeToJunior)} Service | BenifitSharedCanceled ******");

                        await Task.Delay(1000);

                        await ManagePaymentRelation(record.ParentMsisdn, record.JuniorMsisdn, BluePaymentRelationOperationType.Remove);
                        record.Step = BlueAccountStep.PaymentRelationCanceled;
                        record.Status = BlueFlowStatus.Pending;
                        await _juniorBlueLogRepository.Update(record);

                        _logger.LogTrace($"****** PaymentRelationCanceled Successfully ******");
                    }

                    //Payment Relation Removed
                    if (record.Step == BlueAccountStep.PaymentRelationCanceled)
                    {
                        _logger.LogTrace($"****** Process  {nameof(SubscribeToJunior)} Service | PaymentRelationCanceled ******");

                        await Task.Delay(1000);

                        await AddFNFNum(record.ParentMsisdn, record.JuniorMsisdn, BlueGroupOperationType.Cancellation);
                        record.Step = BlueAccountStep.GroupCanceled;
                        // Reaching GroupCanceled also sets Success, so detached records drop out
                        // of both batch runs.
                        record.Status = BlueFlowStatus.Success;
                        await _juniorBlueLogRepository.Update(record);

                        _logger.LogTrace($"****** GroupCanceled/Deactive Package Successfully ******");
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("****** error | " + ex.Message + " ******");
                    // Unlike the subscribe run, any exception here sets Failure, whatever the
                    // current Status, while the saved Step still lets the next run resume.
                    record.Status = BlueFlowStatus.Failure;
                    await _juniorBlueLogRepository.Update(record);
                }
            }
        }
    }
}
