/*
 * Activates a SIM replacement for an existing subscriber, and holds private helpers for the wider
 * onboarding activation flows. ActivateSimReplacement first checks the global activation switch,
 * the order and the client, then finds the subscriber's current primary offering and its
 * plan-replacement mapping. It stores the chosen ICCID, backfills the client's national id,
 * registers the replacement with the individual service and then runs the provisioning call. On
 * success it updates the order status and the MSISDN SIM type, and for a physical-to-eSIM move it
 * may switch the primary offering after a fixed wait. Any failure after validation marks the order
 * Failed and is rethrown.
 */
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.MailChimpModel;
using TorroRex.Entities.API.Models.OfferModels.Requests;
using TorroRex.Entities.API.Models.OnboardingModels;
using TorroRex.Entities.API.Models.SematiModels.IndividualService;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.Semati.IndividualService;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public partial class OnboardingService : BaseService, IOnboardingService
    {
        public async Task<SimActivationResponseDTO> ActivateSimReplacement(SimReplacementActivationRequest request, int? clientId, SessionTokenType sessionToken, IndividualServiceExceptionFlag exceptionFlag = IndividualServiceExceptionFlag.Success, ServiceLanguage language = ServiceLanguage.English)
        {
            // Serializes an anonymous object holding only OrderId, MSISDN and ICCID, so the IAM
            // token in the request is not written to the trace log.
            _logger.LogTrace("activating sim replacement order with request :{request}", JsonSerializer.Serialize(new { request?.OrderId, request?.MSISDN, request?.ICCID }));

            // Global kill switch, checked before any repository or backend call, so a suspended
            // system does no lookups at all.
            if (!_appSettings.General.EnableActivation)
            {
                throw new KSAException(KSAExceptionCode.Activation_ActivationSuspended);
            }

            // Drops blank entries from the ICCID list, e.g. ["", " ", "A1"] becomes ["A1"]; a null
            // or empty list is left as it is.
            request.ICCID = request?.ICCID != null && request.ICCID.Any() ? request.ICCID.Where(iccid => !string.IsNullOrWhiteSpace(iccid)).ToList() : request.ICCID;

            // OrderId is nullable, so a request without it makes .Value throw
            // InvalidOperationException before the not-found check runs.
            OtoOrder order = await _orderRepository.Find(request.OrderId.Value);

            if (order == null)
            {
                throw new KSAException(KSAExceptionCode.Order_OrderNotFound);
            }

            // The id returned here replaces the caller's clientId and is used for every later
            // lookup, update and offering change.
            clientId = await _clientService.ValidateClient(clientId, request.MSISDN);

            _logger.LogTrace("value of client Id :{clientId}", clientId);

            // The MSISDN record's SimType is still the old SIM's type at this point; it is
            // overwritten only after provisioning succeeds.
            ClientMsisdn clientMsisdn = await _clientMsisdnRepository.Get(clientId.Value);
            if (clientMsisdn == null)
            {
                throw new KSAException(KSAExceptionCode.Client_AccountNotFound);
            }

            // The current primary offering's id is the key into the plan-replacement table; a null
            // planReplacement means no mapping exists and no offering change will happen later.
            PurchasedOfferingDTO primaryOffering = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(clientMsisdn.PhoneNumber);


            // Validation logic for eSIM replacement to check for new offering
            PlanReplacement planReplacement = await _planReplacementRepository.GetByOldOfferingId(primaryOffering.OfferingId);

            // Only a physical-to-eSIM move checks that the mapped new offering can be bought;
            // other moves skip this, and so does a move with no mapping.
            if (clientMsisdn.SimType == SimType.Physical && order.SimType == SimType.ESIM)
            {
                await ValidateEsimReplacement(planReplacement, clientMsisdn.PhoneNumber);
            }

            // Only the first non-blank ICCID is used and saved before activation, because the SIM
            // list below is built from order.ICCID; with no ICCID in the request the order keeps
            // the one it already had.
            if (!string.IsNullOrEmpty(request.ICCID?.FirstOrDefault()))
            {
                order.ICCID = request.ICCID?.FirstOrDefault();
                await _orderRepository.Update(order);
            }



            _logger.LogTrace("value of order ICCID :{ICCID}", order.ICCID);

            // Activate through semati

            try
            {
                // Get clientdata

                Client client = await _clientRepository.Find(clientId.Value); // Get client for other validations.
                // The client's stored language replaces the language argument for the rest of the
                // flow, including the later offering change.
                language = client.Language;

                // Backfills a missing national id from the customer record, which is looked up by
                // the order MSISDN without its country code; the decoded value is saved at once,
                // so a later failure does not undo it.
                if (string.IsNullOrWhiteSpace(client.NationalityId))
                {
                    CustomerInformationDTO customerInformation = await _customerHuaweiService.QueryCustomerInformation(order.MSISDN.RemoveCountryCode());


                    if (customerInformation?.Certificate != null && customerInformation != null)
                    {
                        if (customerInformation.Certificate?.IdNum != null)
                        {
                            // The encoded IdNum is decoded with the configured key and the numeric
                            // argument as given; the client is saved only when an IdNum was
                            // returned.
                            client.NationalityId = EncryptionHelper.Decode(customerInformation.Certificate.IdNum, _appSettings.Huawei.EncryptionKey, 10);
                            await _clientRepository.Update(client);
                        }
                    }
                }


                // The list holds exactly one SIM: the order's ICCID and a flag that is true when
                // the order is for an eSIM.
                List<SimInfo> simList = new()
                {
                    new SimInfo(null, order.ICCID, order.SimType == SimType.ESIM)

                };
                _logger.LogTrace("sim List object :{simList}", JsonSerializer.Serialize(simList));

                // The replacement is registered with the individual service before the
                // provisioning call; if this throws, provisioning is never attempted and the catch
                // below marks the order Failed.
                await _individualService.SIMReplacement
                    (new()
                    {
                        IAMToken = request.IAMToken,
                        ExceptionFlag = exceptionFlag,
                        OrderId = order.Id,
                        SimList = simList,
                        MSISDN = order.MSISDN
                    }
                    , order, clientId, language);

                // if old SIM was Physical and new one is eSIM then huawei gives this error for sim replacement 
                // internal error, chang usimnumber to esimnumber is forbidden:210943890 

                if (clientMsisdn.SimType == SimType.Physical && order.SimType == SimType.ESIM)
                {
                    // Only on the physical-to-eSIM path, a KSAException with code
                    // Huawei_Huawei230472 is swallowed and treated as success; any other exception
                    // still reaches the outer catch.
                    try
                    {
                        await _simReplacementService.ActivateSimReplacement(order);
                    }
                    catch (KSAException ex) when (ex.Code == KSAExceptionCode.Huawei_Huawei230472)
                    {
                    }
                }
                else
                {
                    // For every other combination of old and new SIM types, any provisioning
                    // exception fails the whole activation.
                    await _simReplacementService.ActivateSimReplacement(order);
                }
               
              
                // Succeeded is saved before the offering change below, so a later failure in that
                // change overwrites it with Failed in the catch.
                order.SimReplacementActivationStatus = SimActivationStatus.Succeeded;
                await _orderRepository.Update(order);

                // The old type must be copied before SimType is overwritten; in the other order
                // both fields would hold the new type and the offering-change check below could
                // never be true.
                clientMsisdn.SimTypeBeforeReplacement = clientMsisdn.SimType;
                clientMsisdn.SimType = order.SimType;
                await _clientMsisdnRepository.Update(clientMsisdn);
                // The condition below reads the fields updated just above, so it matches the
                // earlier physical-to-eSIM check plus the need for an existing mapping.
                _logger.LogTrace("Client Msisdn after update ", JsonSerializer.Serialize(clientMsisdn));


                // to address Cause:id=1191000007, en=You have modified the BPM account state, move to eSIM, and re-sign the agreement with a contract plan. Please influence the invocation sequence. 
                // if old was physical and new one is eSIM and there is a plan replacement then call change of offering to new offering
                if (clientMsisdn.SimType == SimType.ESIM &&
                   clientMsisdn.SimTypeBeforeReplacement == SimType.Physical
                    && planReplacement != null)
                {
                    // Waits 50000 ms before changing the offering; on code Huawei_Huawei230472 it
                    // retries once after 2 seconds, and a second failure goes to the outer catch
                    // even though the SIM swap and the MSISDN update are already saved.
                    try
                    {
                        // Delay for waiting huawei
                        await Task.Delay(50000);

                        await _offerService.ChangePrimaryOffering(new()
                        {
                            PhoneNumber = clientMsisdn.PhoneNumber,
                            NewOfferId = planReplacement.NewOfferingId
                        }, clientId.Value, language, sessionToken);
                    }
                    catch (KSAException ex) when (ex.Code == KSAExceptionCode.Huawei_Huawei230472)
                    {
                        // try to call with new offer after 2 seconds for waiting huawei
                        System.Threading.Thread.Sleep(2000);
                        await _offerService.ChangePrimaryOffering(new()
                        {
                            PhoneNumber = clientMsisdn.PhoneNumber,
                            NewOfferId = planReplacement.NewOfferingId
                        }, clientId.Value, language, sessionToken);
                    }

                }

               

            }
            catch (Exception ex)
            {
                // Only exceptions from inside the try reach this point; the validation failures
                // above are thrown without changing the order's activation status.
                _logger.LogError(ex, $"Failed to activate SIM Replacement order with ID: {order.Id}.");

                // Failed is saved before rethrowing, so callers see both the stored status and the
                // original exception.
                order.SimReplacementActivationStatus = SimActivationStatus.Failed;
                await _orderRepository.Update(order);
                _logger.LogError("Exception Details", ex.Message);

                throw ex;
            }

            // Reached only when every step above succeeded, so ActivationSuccessfull is always
            // true here.
            return new SimActivationResponseDTO()
            {
                OrderId = order.Id,
                ActivationSuccessfull = true
            };
        }

        /// <summary>
        /// Does nothing when no plan replacement is mapped; otherwise it requires the mapped
        /// NewOfferingId to appear in the number's list of available primary offerings.
        /// </summary>
        private async Task ValidateEsimReplacement(PlanReplacement planReplacement, string phoneNumber)
        {
            if (planReplacement != null)
            {
                var offers = await _offeringHuaweiService.QueryAvailablePrimaryOfferings(phoneNumber);
                AvailableOfferingDTO offer = offers.FirstOrDefault(x => x.OfferingId == planReplacement.NewOfferingId);
                if (offer == null)
                {
                    throw new KSAException(KSAExceptionCode.Order_EsimReplacementNotAllowedDueToNewOfferingIsNotAvailable);
                }
            }
        }

        /// <summary>
        /// Checks in a fixed order: order exists, payment exists, payment cleared, then no recent
        /// attempt; the first failing check decides the error code.
        /// </summary>
        private async Task ValidateOrder(OtoOrder order)
        {
            if (order == null)
            {
                throw new KSAException(KSAExceptionCode.Order_OrderNotFound);
            }

            // Prefers a payment already in Cleared status and falls back to any payment for the
            // order, so an order with several attempts is judged by a cleared one when there is
            // one.
            Payment payment = (await _paymentRepository.GetManyByPaymentStatus(order.OtoOrderId, PaymentStatus.Cleared))
                              .FirstOrDefault();
            if (payment == null)
            {
                payment = await _paymentRepository.GetByOrderId(order.OtoOrderId);
            }

            if (payment == null)
            {
                throw new KSAException(KSAExceptionCode.Payment_NotFound);
            }

            // Initiated gets its own code only when the order is also uncleared; e.g. order
            // Cleared with payment Initiated skips this and fails the next check with
            // NotReadyForActivation.
            if (order.PaymentStatus != DeliveryPaymentStatus.Cleared && payment.Status == PaymentStatus.Initiated)
            {
                throw new KSAException(KSAExceptionCode.Order_PaymentNotCleared);
            }

            // Both the order and the payment must be Cleared; either one uncleared is enough to
            // reject.
            if (order.PaymentStatus != DeliveryPaymentStatus.Cleared || payment.Status != PaymentStatus.Cleared)
            {
                throw new KSAException(KSAExceptionCode.Order_NotReadyForActivation);
            }

            // Throttles repeat attempts in production only: with a 10-minute setting and a last
            // attempt 4 minutes ago, 4 <= 10 and the order is rejected.
            if (order.LastActivationDate.HasValue
                 && (DateTime.UtcNow - order.LastActivationDate)?.TotalMinutes <= _appSettings.General.AllowedActivationTimeInMinutes
                 && _appSettings.General.IsProduction())
            {
                throw new KSAException(KSAExceptionCode.Order_RecentActivationAttempted);
            }
        }

        /// <summary>
        /// Returns null outside production and preproduction, so callers must treat null as "no
        /// customer id" in those environments.
        /// </summary>
        private async Task<string> GetHuaweiCustomerId(string nationalityId, Nationality nationality)
        {
            if (!_appSettings.General.IsProduction() && !_appSettings.General.IsPreproduction())
                return null;
            try
            {
                // The customer is looked up by national id and nationality, and only CustId is
                // kept, converted to a string.
                return (await _customerHuaweiService.QueryCustomerInformation(nationalityId, nationality)).CustId.ToString();

            }
            catch (KSAException ex) when (ex.Code == KSAExceptionCode.Huawei_RecordNotFound)
            {
                // A missing record is mapped to null; every other exception propagates to the
                // caller.
                return null;
            }
        }

        private async Task<SimActivationResponseDTO> CancelMobileNumber(string token, OtoOrder order, Nationality nationality, Client client, string huaweiOrderId)
        {
            _logger.LogTrace("Semati try to Cancel Mobile Number {MSISDN} When Huawei Fail to create Order : {order}", order.MSISDN, order.Id);
            // The external number cancellation runs in every environment except preproduction; the
            // local reset below always runs.
            if (!_appSettings.General.IsPreproduction())
            {
                await _individualService.CancelMobileNumber(new()
                {
                    IAMToken = token,
                    MSISDN = order.MSISDN
                }, nationality, client);
            }

            // Clears the individual-check flag in memory, and the next line persists it together
            // with the order.
            SetIndividualCheck(order, false);
            await _orderRepository.Update(order);
            _logger.LogInformation("Semati Canceled Mobile Number {MSISDN} When Huawei Fail to create Order : {order}", order.MSISDN, order.Id);

            // Carries the backend order id back to the caller and reports the activation as
            // unsuccessful.
            return new SimActivationResponseDTO()
            {
                OrderId = order.Id,
                HuaweiOrderId = huaweiOrderId,
                ActivationSuccessfull = false
            };
        }

        private void UpdateClientPersonalData(Client client, PersonResponseModel clientData)
        {
            // The birthdate must be exactly yyyy-MM-dd once trimmed, e.g. "1990-04-07"; a blank or
            // missing value becomes null and any other format throws FormatException.
            client.BirthDate = string.IsNullOrEmpty(clientData.Birthdate?.Trim())
                ? null
                : DateTime.ParseExact(clientData.Birthdate.Trim(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            client.Gender = clientData.Gender.Trim().StringToEnum<Gender>();
            // The Tr-prefixed source fields fill the plain name properties and the unprefixed ones
            // fill the AR properties.
            client.FirstName = clientData.TrFirst?.Trim();
            client.FirstNameAR = clientData.First?.Trim();
            client.LastName = clientData.TrFamily?.Trim();
            client.LastNameAR = clientData.Family?.Trim();
            client.FatherName = clientData.TrFather?.Trim();
            client.FatherNameAR = clientData.Father?.Trim();
            client.GrandFatherName = clientData.TrGrandfather?.Trim();
            client.GrandFatherNameAR = clientData.Grandfather?.Trim();
        }

        private void SetIndividualCheck(OtoOrder order, bool Completed)
        {
            // Only mutates the entity; callers are responsible for saving the order afterwards.
            order.IndividualCheckComplete = Completed;
            // Skip update for now, will be updated later on.
        }

        private async Task NotifyOnSuccessfullActivation(Client client, OtoOrder order, ServiceLanguage language)
        {
            // English text for English and the Arabic text for any other language, each using the
            // matching first-name field.
            string smsContent = language == ServiceLanguage.English
                ? $"Dear {client.FirstName}, Your Red Bull MOBILE number {order.MSISDN} was successfully activated. You can now start benefitting from Red Bull MOBILE services and use the app to check your balance and manage your services."
                : $"عزيزي {client.FirstNameAR}، تم تنشيط رقم هاتفك ريد بُل موبايل {order.MSISDN} بنجاح. يمكنك البدء في استخدام خدماتنا. لا تنس استخدام التطبيق للتحقق من رصيدك وإدارة خدماتك.";
            // The SMS depends on the setting, but the contract email below is enqueued whether or
            // not SMS sending is enabled.
            if (_appSettings.General.SMSSendingEnable)
            {
                await _smsService.Send(client.PhoneNumber.ToSaudiNationalNumber(), smsContent);
            }

            var address = await _clientAddressRepository.GetNationalAddress(client.Id);
            // Queued as a Hangfire background job; when the client has no national address, 0 is
            // passed as the address id.
            BackgroundJob.Enqueue(() => _eContractService.SendContractEmail(language, order.Id, address == null ? 0 : address.Id, client.Id));
        }

        private async Task CompleteOrder(OrderType orderType, OtoOrder order, Client client)
        {
            // A primary order activates the existing client and adds the MSISDN to it; a
            // BlueJunior order adds it to a cloned client instead; any other order type does
            // nothing.
            if (orderType == OrderType.PrimaryOrder) // primary Order
            {
                // Update Client to status of Successful
                client.Status = ClientStatus.Registered;
                client.IsActive = true;
                client.IsNewPool = true;
                await _clientRepository.Update(client);
                // The order is saved after the client update and before the MSISDN insert, so an
                // insert failure leaves both of those saved.
                await _orderRepository.Update(order);

                try
                {
                    // add new MSISDN
                    await _clientMsisdnRepository.Add(new()
                    {
                        AddedDate = DateTime.UtcNow,
                        ClientId = client.Id,
                        PhoneNumber = order.MSISDN,
                        SubscriberStatus = SubscriberStatus.Active
                    });
                }
                catch (Exception)
                {
                    // Any insert failure is replaced by ClientMSISDN_AddFailed, and the original
                    // exception is not attached.
                    throw new KSAException(KSAExceptionCode.ClientMSISDN_AddFailed);
                }
            }
            else if (orderType == OrderType.BlueJunior) // Junior Order
            {
                // The clone is created as Registered with the order's SIM type, and its id is what
                // links the junior log and the new MSISDN.
                Client newClient = await _clientService.CloneClient(client, order.SimType, ClientStatus.Registered);
                await _orderRepository.Update(order);
                // The junior log is marked Finished at the OrderActivated step and records the new
                // number and the clone's id.
                var juniorBlueLog = await _juniorBlueLogRepository.GetByOrderId(order.Id);
                juniorBlueLog.ModifyDate = DateTime.UtcNow;
                juniorBlueLog.Status = BlueFlowStatus.Finished;
                juniorBlueLog.Step = BlueAccountStep.OrderActivated;
                juniorBlueLog.JuniorMsisdn = order.MSISDN;
                juniorBlueLog.JuniorClienId = newClient.Id;
                await _juniorBlueLogRepository.Update(juniorBlueLog);
                try
                {
                    // add new MSISDN
                    await _clientMsisdnRepository.Add(new()
                    {
                        AddedDate = DateTime.UtcNow,
                        ClientId = newClient.Id,
                        PhoneNumber = order.MSISDN,
                        SubscriberStatus = SubscriberStatus.Active
                    });
                }
                catch (Exception)
                {
                    throw new KSAException(KSAExceptionCode.ClientMSISDN_AddFailed);
                }
            }
        }

        /// <summary>
        /// Sends the analytics event matching the activation outcome, then adds or updates the
        /// mailing-list contact.
        /// </summary>
        private async Task AnalyticsLog(IndividualServiceExceptionFlag exceptionFlag, PrimaryPlan primaryPlan, OtoOrder order, Client client, Nationality nationality)
        {
            // data for analytics ,success activation and pending activation

            if (exceptionFlag == IndividualServiceExceptionFlag.Success)
            {
                // submit success event of actuvation (add Event to adjustEventLog)
                await _adjustService.SubmitEvent(new(AdjustEvent.ActivationSuccessful, primaryPlan.PaymentType, primaryPlan.IsHybrid, client.Id, order.Id, order.SimType == SimType.ESIM, order.MSISDN));

            }
            else if (exceptionFlag == IndividualServiceExceptionFlag.SucessWithPendingEvent)
            {
                // A pending outcome submits only the pending event; flags other than the two
                // handled here submit no analytics event at all.
                await _adjustService.SubmitPendingEvent(AdjustEvent.ActivationSuccessful, client.Id, order.MSISDN, order.Id);

            }
            // Mailing-list failures are only logged at trace level, so they never fail the
            // activation.
            try
            {
                // The address is loaded only when the order references one; the City field is the
                // only part of it that is sent.
                ClientAddress clientAddress = (order.ClientAddressId != null) ?  await _clientAddressRepository.Find(order.ClientAddressId.Value) : null;
                await _mailChimpService.ActivateSimAddOrUpdateAsync(new SimActivateData()
                {
                    Email = !string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.CommunicationEmail : client.Email,
                    FirstName = client.FirstName,
                    LastName = client.LastName,
                    Nationality = nationality?.NameEN,
                    DateOfBirth = client.BirthDate,
                    ContactNumber = client.PhoneNumber,
                    BookedNumber = order.MSISDN,
                    Address = clientAddress?.City,
                    eSIM = order.ESimEmail
                });
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging; nothing is rethrown.
                _logger.LogTrace(ex, "Error add or update member MailChimp");

            }

        }
        /// <summary>
        /// Sends an English-only support email whose HTML body holds the client's national id and
        /// the pending-order error code, so the id can be freed by hand.
        /// </summary>
        private async Task SendBssSupportToFreeNID(Client client)
        {
            // free Pending Requests on BSS for the client
            // sendMail to BSS manualy free pending Requst for this client 
            _logger.LogTrace("send mail to Bss to free pending Requst for this client {clientId} ", client.Id);

            // The email model gets a new Client holding only the Id and not the full entity.
            await _emailStrategy.Send(ServiceLanguage.English, new UnblockNIDEmailData
            {
                NationalId = client.NationalityId,
                Client = new Client { Id = client.Id },
                Title = "Unblock National Id Manually",
                Direction = "<p> Dears,</p> " + "<p> Please Manually Free the following National ID to allow the user"
                + " to create orders: " + client.NationalityId + ". " + "\n" + "As user is getting the following error: "
                + "\n" + "\"Customer has pending business orders.\" " + "\n"
                + "Error Code: 1211000471 </p>"
            });

        }
        /// <summary>
        /// Returns the nationality list from the memory cache, loading it from the repository on a
        /// miss.
        /// </summary>
        private async Task<IEnumerable<Nationality>> GetCachedNationalities()
        {
            var cacheKey = NATIONALITY_KEY;

            // With free-cache enabled the entry is removed on every call, so each call reloads
            // from the repository.
            if (_appSettings.General.CachingEnableFreeCache)
            {
                _memoryCache.Remove(cacheKey);

            }

            // The entry expires at whichever comes first: the absolute lifetime or the sliding
            // window, both set in days from settings.
            return await _memoryCache.GetOrCreateAsync(cacheKey, async entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_appSettings.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_appSettings.General.cachingSlidingExpirationDays));

                return await _nationalityRepository.GetAll();
            });
        }

        /// <summary>
        /// Copies the promo log already applied to this order and code into a new Released row,
        /// then optionally schedules the activation SMS.
        /// </summary>
        private async Task AddAppliedPromoLog(int orderId, string code, int clientId, ServiceLanguage language, PrimaryPlan primaryPlan)
        {
            try
            {
                // When no applied log is found for the order and code, the method does nothing and
                // returns normally.
                AcquisitionPromoCodeLog Promolog = await _PromoLogService.GetAppliedPromoLogForOrder(orderId, code);
                if (Promolog != null)
                {
                    await _PromoLogRepository.Add(new AcquisitionPromoCodeLog()
                    {
                        AddedDate = DateTime.UtcNow,
                        ModifiedDate = DateTime.UtcNow,
                        ClientId = clientId,
                        Msisdn = Promolog.Msisdn,
                        PromoCode = Promolog.PromoCode,
                        OfferId = Promolog.OfferId,
                        Price = Promolog.Price,
                        DiscountAmount = Promolog.DiscountAmount,
                        Status = AcquisitionPromoCodeStatus.Released, //After activation
                        Validity = Promolog.Validity,
                        OrderId = Promolog.OrderId,
                        DiscountValidityMonths = Promolog.DiscountValidityMonths,
                    });

                    _logger.LogInformation("[PromoCode] Status: Activated | Flow=Onboarding | Code={Code} | OrderId={OrderId} | Msisdn={Msisdn} | ClientId={ClientId} | DiscountAmount={DiscountAmount:F2}", Promolog.PromoCode, Promolog.OrderId, Promolog.Msisdn, clientId, Promolog.DiscountAmount);

                    if (_appSettings.General.SMSSendingEnable)
                    {
                        // The SMS job runs on IPromoCodeService through Hangfire five minutes
                        // later, not inline, and only when SMS sending is enabled.
                        BackgroundJob.Schedule<IPromoCodeService>(s => s.SendPromoCodeActivationSms(orderId, code), TimeSpan.FromMinutes(5));
                        _logger.LogInformation("[PromoCode] Scheduled delayed SMS (5m) | Flow=Onboarding | Code={Code} | OrderId={OrderId} | Msisdn={Msisdn}", Promolog.PromoCode, orderId, Promolog.Msisdn);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure here, whether in the lookup, the insert or the scheduling, is
                // replaced by AddPromoCodeLogFailed.
                throw new KSAException(KSAExceptionCode.AcquisitionPromoCode_AddPromoCodeLogFailed);
            }

        }
    }
}
