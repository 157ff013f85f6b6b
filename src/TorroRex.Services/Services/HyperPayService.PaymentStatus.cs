/*
 * Reconciles a stored payment with a HyperPay gateway result and then runs the follow-up work for
 * its order. GetPaymentStatus reloads the payment by id and passes it with clientId to
 * ValidatePaymentRecord. Payments that are already final are returned untouched. Otherwise it
 * records the gateway code and description and maps the code to a PaymentStatus. On success it
 * marks the payment paid, promotes a reserved promo or referral log, requests the transaction
 * (e-invoice) and completes the order; on failure it marks both payment and order failed. Paid
 * orders then get Adjust events chosen by order type, delivery type and bought item, with
 * e-invoice and event errors logged rather than rethrown.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PlanModels.PrimaryPlans;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Services.Services.Contracts;
using Exception = System.Exception;
using KSAExceptionCode = TorroRex.Common.Exceptions.KSAExceptionCode;

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        public async Task<ConfirmHyperPayResponse> GetPaymentStatus(Payment paymentRecord, BaseHyperPayResponse baseResp, ServiceLanguage serviceLanguage, int clientId)
        {
            // Reloading from the repository makes the status checks below use the stored state
            // rather than the caller's copy; a null argument turns into Find(0).
            paymentRecord = await _paymentRepository.Find(paymentRecord?.Id ?? 0);
            ValidatePaymentRecord(paymentRecord, clientId);
            _logger.LogTrace("Payment record is valid {clientId}", clientId);

            OtoOrder order;
            // Paid, Failed and RecurringAuthentication count as final, so repeated calls return
            // the stored status without writing the record or touching the order again. A second
            // callback therefore cannot re-run promo logging, invoicing or order completion.
            if (paymentRecord.Status == PaymentStatus.Paid || paymentRecord.Status == PaymentStatus.Failed || paymentRecord.Status == PaymentStatus.RecurringAuthentication)
            {
                return new ConfirmHyperPayResponse()
                {
                    Status = paymentRecord.Status,
                    AssociatedOrderId = paymentRecord.AssociatedOrderId,
                    PaymentId = baseResp?.Id
                };
            }

            // A response without a result description is rejected before anything is written. Past
            // this check baseResp and its Result are known to be non-null, which the later direct
            // baseResp.Id reads rely on.
            if (string.IsNullOrEmpty(baseResp?.Result?.Description))
            {
                throw new KSAException(KSAExceptionCode.HyperPay.InternalError_106);
            }

            // Code and description are only set in memory here; they are persisted by whichever
            // Update call runs in the branches below.
            paymentRecord.TransactionStatus = baseResp?.Result?.Code;
            paymentRecord.TransactionMessage = baseResp?.Result?.Description;

            // The order is found through the payment's AssociatedOrderId and may be null; each
            // later order-dependent step checks for that.
            order = await _orderRepository.GetByOtoOrderId(paymentRecord.AssociatedOrderId);

            // The success branch runs when the gateway code maps to Paid, or when a zero-amount
            // payment is still Pending. For example, Amount 0.00 with Pending status becomes Paid
            // whatever the code maps to. A null code yields a null mapped status, which matches
            // neither Paid here nor Failed in the next branch.
            if ((baseResp?.Result?.Code != null ? HyperpayStatusConst.GetHyperPayStatus(baseResp.Result.Code) : (PaymentStatus?)null) == PaymentStatus.Paid
                || (paymentRecord.Amount == decimal.Zero && paymentRecord.Status == PaymentStatus.Pending))
            {
                //update payment status in payment table
                paymentRecord.Status = PaymentStatus.Paid;
                paymentRecord.PaymentId = baseResp.Id;
                await _paymentRepository.Update(paymentRecord);

                // Reserved promo and referral codes are settled only for NewLine, PortIn and MNP
                // orders. A reserved promo log takes precedence, and the referral log is looked up
                // only when no reserved promo log exists.
                if (order != null && (order.Type == OrderType.NewLine || order.Type == OrderType.PortIn || order.Type == OrderType.MNP))
                {
                    // Try promo code first
                    var promoLog = await _PromoLogRepository.Get(order.Id, (int)AcquisitionPromoCodeStatus.Reserved);
                    if (promoLog != null)
                    {
                        // A new row with status Paid is added rather than changing the reserved
                        // row. It copies the reserved row's price, discount and validity fields,
                        // so the paid entry holds the full discount on its own.
                        await _PromoLogRepository.Add(new AcquisitionPromoCodeLog
                        {
                            AddedDate = DateTime.UtcNow,
                            ModifiedDate = DateTime.UtcNow,
                            ClientId = promoLog.ClientId,
                            Msisdn = promoLog.Msisdn,
                            PromoCode = promoLog.PromoCode,
                            OfferId = promoLog.OfferId,
                            Price = promoLog.Price,
                            DiscountAmount = promoLog.DiscountAmount,
                            Status = AcquisitionPromoCodeStatus.Paid,
                            Validity = promoLog.Validity,
                            OrderId = order.Id,
                            DiscountValidityMonths = promoLog.DiscountValidityMonths
                        });
                        // The F2 format prints the discount amount with two decimals, for example
                        // 15 as 15.00.
                        _logger.LogInformation("[PromoCode] Status: Paid | Code={Code} | OrderId={OrderId} | Msisdn={Msisdn} | ClientId={ClientId} | DiscountAmount={DiscountAmount:F2}",
                            promoLog.PromoCode, order.Id, promoLog.Msisdn, promoLog.ClientId, promoLog.DiscountAmount);
                    }
                    else
                    {
                        // Fall back to referral code
                        var referralLog = await _referralLogRepository.Get(order.Id, (int)AcquisitionPromoCodeStatus.Reserved);
                        if (referralLog != null)
                        {
                            // Referrals follow the same pattern: a separate Paid row copies the
                            // referrer, referred client, discount, price and bonus balance from
                            // the reserved row.
                            await _referralLogRepository.Add(new ReferralCodeLog
                            {
                                AddedDate = DateTime.UtcNow,
                                ClientId = referralLog.ClientId,
                                Msisdn = referralLog.Msisdn,
                                RefferalCode = referralLog.RefferalCode,
                                OfferId = referralLog.OfferId,
                                Status = ReferralCodeStatus.Paid,
                                OrderId = order.Id,
                                ReferredClientId = referralLog.ReferredClientId,
                                ReferredClientMsisdn = referralLog.ReferredClientMsisdn,
                                ReferredDiscountAmount = referralLog.ReferredDiscountAmount,
                                ReferredPrice = referralLog.ReferredPrice,
                                BonusBalance = referralLog.BonusBalance
                            });
                        }
                    }
                }

                _logger.LogInformation($"@UpdatePaymentStatus update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");

                // Failures from SetTransactionRequest are logged and swallowed. The payment has
                // already been saved as Paid, and order completion below still runs.
                try
                {
                    if (order != null)
                    {
                        await SetTransactionRequest(order, paymentRecord, serviceLanguage);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogTrace("Error while generating e-invoice {ex} ", JsonConvert.SerializeObject(ex));
                    _logger.LogError($"Error while generating e-invoice @GetPaymentStatus for paymentId: {paymentRecord?.Id}", ex.Message);
                }

                // Order completion is skipped for the recurring-payment initialisation order id
                // and when no order was found.
                if (paymentRecord.AssociatedOrderId != INITIALIZE_RECURRING_PAYMENT_ORDERID && order != null)
                {
                    var orderObj = await _orderService.GetFullOrder(paymentRecord.AssociatedOrderId);
                    // CompleteOrderProcess runs only when the full order is missing or its
                    // delivery payment status is not yet Paid, which avoids completing the same
                    // order twice. It is always called with English, regardless of
                    // serviceLanguage.
                    if (orderObj == null || orderObj.Base?.PaymentStatus != DeliveryPaymentStatus.Paid)
                    {
                        //update order payment status in order record
                        await CompleteOrderProcess(paymentRecord, ServiceLanguage.En);
                    }
                }
            }
            else if ((baseResp?.Result?.Code != null ? HyperpayStatusConst.GetHyperPayStatus(baseResp.Result.Code) : (PaymentStatus?)null) == PaymentStatus.Failed)
            {
                // The failure path stores Failed with the gateway id and also marks the order's
                // payment status Failed. No promo, referral or invoice work happens here.
                paymentRecord.Status = PaymentStatus.Failed;
                paymentRecord.PaymentId = baseResp.Id;
                await _paymentRepository.Update(paymentRecord);

                _logger.LogInformation(
                    $"@UpdatePaymentStatus update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");

                await _orderRepository.UpdateOrderPaymentStatus(paymentRecord.AssociatedOrderId,
                    DeliveryPaymentStatus.Failed);
            }
            else
            {
                // Any other mapped status is stored as given, and the order record is left
                // unchanged.
                paymentRecord.Status = HyperpayStatusConst.GetHyperPayStatus(baseResp.Result.Code);
                await _paymentRepository.Update(paymentRecord);

                _logger.LogInformation(
                    $"@UpdatePaymentStatus update payment id:{paymentRecord.Id} status to {paymentRecord.Status}");
            }

            // Event submission is wrapped so that errors are only logged. The caller still gets
            // the status stored above.
            try
            {
                if (paymentRecord.Status == PaymentStatus.Paid && order != null)
                {
                    // Recharge-style orders are recognised by both order type and a fixed
                    // BoughtItemName string. Each of these branches returns right after its
                    // events, so the plan lookup below never runs for them.
                    if (order.Type == OrderType.Recharge && order.BoughtItemName == "eRecharge")
                    {
                        await _adjustService.SubmitEvent(new AdjustEventRechargeParameters(
                            AdjustEvent.PaymentConfirmationReceived,
                            paymentRecord.PaymentMethod,
                            order.ClientId,
                            order.Id,
                            RechargeType.ERecharge,
                            RechargeParty.Hala,
                            order.MSISDN,
                            (float)paymentRecord.Amount
                        ));
                        return new ConfirmHyperPayResponse()
                        {
                            Status = paymentRecord.Status,
                            AssociatedOrderId = paymentRecord.AssociatedOrderId,
                            PaymentId = baseResp?.Id
                        };
                    }
                    else if (order.Type == OrderType.NonLineRecharge && order.BoughtItemName == "RechargeAmount")
                    {
                        // Non-line recharges send two events in sequence, payment confirmation and
                        // then the recharge request, with the same payment method, amount and
                        // MSISDN.
                        await _adjustService.SubmitEvent(new AdjustEventRechargeParameters(
                            AdjustEvent.PaymentConfirmationReceived,
                            paymentRecord.PaymentMethod,
                            order.ClientId,
                            order.Id,
                            RechargeType.BBuSkyData,
                            RechargeParty.Hala,
                            order.MSISDN,
                            (float)paymentRecord.Amount
                        ));

                        await _adjustService.SubmitEvent(new AdjustEventRechargeParameters(
                            AdjustEvent.NonLineRechargeRequest,
                            paymentRecord.PaymentMethod,
                            order.ClientId,
                            order.Id,
                            RechargeType.BBuSkyData,
                            RechargeParty.Hala,
                            order.MSISDN,
                            (float)paymentRecord.Amount
                        ));

                        return new ConfirmHyperPayResponse()
                        {
                            Status = paymentRecord.Status,
                            AssociatedOrderId = paymentRecord.AssociatedOrderId,
                            PaymentId = baseResp?.Id
                        };
                    }
                    else if (order.Type == OrderType.NonComMPPSubscriber && order.BoughtItemName == "Invoice")
                    {
                        // Invoice payments for this subscriber type use their own confirmation
                        // event and the Forward_Query recharge type.
                        await _adjustService.SubmitEvent(new AdjustEventRechargeParameters(
                            AdjustEvent.NonComMPPSubscriberPaymentConfirmationReceived,
                            paymentRecord.PaymentMethod,
                            order.ClientId,
                            order.Id,
                            RechargeType.Forward_Query,
                            RechargeParty.Hala,
                            order.MSISDN,
                            (float)paymentRecord.Amount
                        ));

                        return new ConfirmHyperPayResponse()
                        {
                            Status = paymentRecord.Status,
                            AssociatedOrderId = paymentRecord.AssociatedOrderId,
                            PaymentId = baseResp?.Id
                        };
                    }
                    else if (order.Type == OrderType.SimReplacement && order.BoughtItemName == "SimReplacement")
                    {
                        // SIM replacement sends no event but still returns early, so the plan
                        // lookup is skipped.
                        return new ConfirmHyperPayResponse()
                        {
                            Status = paymentRecord.Status,
                            AssociatedOrderId = paymentRecord.AssociatedOrderId,
                            PaymentId = baseResp?.Id
                        };
                    }
                    // Plan details supply PaymentType and IsHybrid for the events below. The
                    // lookup runs for every paid order reaching this point, including types that
                    // match none of the event branches, such as MNP.
                    var plan = await _primaryPlanService.GetPlanDetails(order.SelectedPlanId.Value);
                    // The event is chosen by order type (NewLine or PortIn) and delivery type
                    // (next-day or self-collection), and only when the bought item is "SIM". Each
                    // event carries an eSIM flag and the amount converted to float.
                    if (order.Type == OrderType.NewLine && order.DeliveryType == PickupType.NextDayDelivery && order.BoughtItemName == "SIM")
                    {
                        await _adjustService.SubmitEvent(new AdjustEventParameters(
                            AdjustEvent.SimRequestWithDeliveryConfirm,
                            plan.PaymentType,
                            plan.IsHybrid,
                            paymentRecord.ClientId,
                            order.Id,
                            order.SimType == SimType.ESim,
                            order.MSISDN,
                            (float)paymentRecord.Amount));
                    }
                    else if (order.Type == OrderType.NewLine && order.DeliveryType == PickupType.SelfCollection && order.BoughtItemName == "SIM")
                    {
                        await _adjustService.SubmitEvent(new AdjustEventParameters(
                            AdjustEvent.NewLineSIMRequestWithSelfCOllectionConfirm,
                            plan.PaymentType,
                            plan.IsHybrid,
                            paymentRecord.ClientId,
                            order.Id,
                            order.SimType == SimType.ESim,
                            order.MSISDN,
                            (float)paymentRecord.Amount));
                    }
                    else if (order.Type == OrderType.PortIn && order.DeliveryType == PickupType.NextDayDelivery && order.BoughtItemName == "SIM")
                    {
                        await _adjustService.SubmitEvent(new AdjustEventParameters(
                            AdjustEvent.ValidationCompleteRBUSSIMDelivery,
                            plan.PaymentType,
                            plan.IsHybrid,
                            paymentRecord.ClientId,
                            order.Id,
                            order.SimType == SimType.ESim,
                            order.MSISDN,
                            (float)paymentRecord.Amount));
                    }
                    else if (order.Type == OrderType.PortIn && order.DeliveryType == PickupType.SelfCollection && order.BoughtItemName == "SIM")
                    {
                        await _adjustService.SubmitEvent(new AdjustEventParameters(
                            AdjustEvent.ValidationCompleteRBUSSimSelfDelivery,
                            plan.PaymentType,
                            plan.IsHybrid,
                            paymentRecord.ClientId,
                            order.Id,
                            order.SimType == SimType.ESim,
                            order.MSISDN,
                            (float)paymentRecord.Amount));
                    }
                }
            }
            catch (Exception ex)
            {
                // The payment id is logged with the exception; the error does not change the
                // returned status.
                _logger.LogError($"Error in submit adjust event @GetPaymentStatus for paymentId: {paymentRecord?.Id}", ex);
            }

            // The response reflects the status written in this call, while PaymentId echoes the
            // gateway response id.
            return new ConfirmHyperPayResponse()
            {
                Status = paymentRecord.Status,
                AssociatedOrderId = paymentRecord.AssociatedOrderId,
                PaymentId = baseResp?.Id
            };
        }
    }
}
