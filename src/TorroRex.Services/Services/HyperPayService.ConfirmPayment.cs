/*
 * Confirms a HyperPay payment and then finishes the business flow that the payment was made for.
 * ConfirmHyperPayPayment loads the payment record and branches on its BusinessProcess. For an OTO
 * order it loads the active order and any linked promo and referral logs, runs the Huawei order
 * subflow, sends the contract and updates the contract zip. Home and mobile package changes are
 * handed to the plan service. In each branch, card tokenization is updated only after a Huawei
 * success code, and the reply carries a routing URL built from configured callback links.
 */
using Microsoft.EntityFrameworkCore.Internal;
using System;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using TorroRex.Entities.Database.Models;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Constants;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using TorroRex.Repositories.UnitOfWork.Contracts;
using Microsoft.Extensions.Options;
using System.Net.Http;
using Newtonsoft.Json;
using TorroRex.Entities.API.Models.HyperPayModels;
using System.Net.Http.Headers;
using TorroRex.Entities.ConfigurationSettings;
using Microsoft.Extensions.Configuration;
using TorroRex.Entities.Enums;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Constants.DummyData;
using System.Linq.Expressions;
using TorroRex.Entities.SP_DTO;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Common.Helpers.Extensions;
using TorroRex.Entities.API.Models.OTOModels;
using TorroRex.Entities.API.Models.PlanModels.PrimaryPlans;
using TorroRex.Entities.API.Models.SharedModels;
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Responses;
using TorroRex.Entities.API.Orders;
using TorroRex.Entities.Database.Views;
using TorroRex.Entities.API.Models.VasServiceModels;
using Microsoft.AspNetCore.Http;
using CorrelationId;
using TorroRex.Entities.SP_DTO.Inputs;
using TorroRex.Entities.Database.Procedures;
using TorroRex.Common.Helpers.Reporting;
using TorroRex.Entities.API.Orders.COO;
using TorroRex.Entities.API.BSSPorts.Huawei;
using Microsoft.AspNetCore.Mvc;
using TorroRex.Entities.ExceptionHandling.CustomExceptions.BadRequest;
using TorroRex.Entities.Database.Contexts.CustomProcedures;
using TorroRex.Common.Extensions;
using TorroRex.Entities.ExceptionHandling.CustomExceptions;
using TorroRex.Entities.API.Models.OTOModels.Huawei.Response;
using TorroRex.Entities.API.Models.Device.DeviceCompatibleResponse;
using TorroRex.Entities.API.Models.HuaweiModels;
using Spire.Pdf.Exporting.XPS.Schema;
using TorroRex.Entities.SP_DTO.Outputs;
using TorroRex.Entities.API.Models.FixedLineAPIModel;
using TorroRex.Common.Helpers.Services;
using TorroRex.Common.Helpers.HyperPay;
using TorroRex.Entities.API.Models.OTOModels.Huawei.Request;
using TorroRex.Entities.Database;
using TorroRex.Entities.API.Models.OTOModels.Huawei.Response.Contract.GetContractResponse;
using Microsoft.IdentityModel.Tokens;
using Microsoft.Extensions.Caching.Memory;
using TorroRex.Common.Helpers.Device;
using TorroRex.Entities.API.Models.TigoFiberAPIModels;
using TorroRex.Entities.Database.Migrations;
using TorroRex.Services.Services;
using CookieJar.DependencyInjection;
using TorroRex.Entities.API.Responses.OTO;
using TorroRex.Entities.API.Models.OTOModels.Huawei.Request.SendContractMail;
using TorroRex.Common.Constants.Configuration;
using static TorroRex.Common.Constants.BusinessRules.BRHelpers;
using System.Diagnostics;
using AutoMapper;
using TorroRex.Entities.API.Models.OTOModels.Huawei.InternalResponse.GetUserInfoResponse;
using TorroRex.Entities.ConfigurationSettings.Deeplink;
using TorroRex.Entities.API.Models.OTOModels.Huawei.InternalResponse;
using TorroRex.Common.Helpers.Services.Refund;
using TorroRex.Entities.API.Models.HyperPayTransactionStatusModels;
using MedianTechnologies.MTPipeline;
using TorroRex.Entities.API.Models.OTOModels.DTO.Procedures;
using GrpcServices;
using TorroRex.Entities.API.Models.OTOModels.CreateOrderRequests.SALES;
using Microsoft.AspNetCore.Http.Extensions;
using System.Security.Cryptography;
using TorroRex.Entities.SP_DTO.SP_OutputsRawModels.Outputs;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using TorroRex.Entities.API.BSSPorts.AIR;
using TorroRex.Entities.API.Models.AccountModels.Huawei.Response;
using TorroRex.Entities.API.Models.AccountModels.Huawei.Request;
using TorroRex.Entities.API.Models.AccountModels.Huawei.Response.GetUserInfo;
using TorroRex.Entities.API.Models.AccountModels.Huawei;
using TorroRex.Entities.API.Mappings.OrderProceduresMappings;
using TorroRex.Entities.API.Models.AccountModels.SPs.Outputs;
using TorroRex.Entities.API.Models.AccountModels.SPs.Inputs;
using TorroRex.Entities.API.Models.RegisterModels.Inputs;
using MailChimp.Net.Core;
using MailChimp.Net.Models;
using Microsoft.Net.Http.Headers;
using TorroRex.Entities.API.Models.MemberGetMemberModels.Outputs;
using TorroRex.Repositories.Helpers;
using TorroRex.Entities.API.Models.OTOModels.Huawei.Request.ApplyByMSISDNAndDocument;
using TorroRex.Common.SharedServices.Services.Huawei;
using Serilog.Context;

namespace TorroRex.Services.Services
{
    public partial class HyperPayService : BaseHyperPayService, IHyperPayService
    {
        /// <summary>
        /// clientId is used only when updating tokenization. Every handled branch sets Success to
        /// true; the downstream result codes decide only whether payment details and tokenization
        /// are written. The returned object may be a derived response type that carries
        /// branch-specific Data.
        /// </summary>
        public async Task<ConfirmHyperPayResponse> ConfirmHyperPayPayment(BaseHyperPayResponse baseResp, ServiceLanguage serviceLanguage, int clientId)
        {
            // The returned record drives everything below: BusinessProcess picks the branch,
            // EntityId identifies the order or basket package, and Id is placed into the callback
            // URLs.
            Payment paymentRecord = await FetchPaymentRecordAfterConfirmingHyperpayPayment(baseResp);

            switch (paymentRecord.BusinessProcess)
            {

                case BPCSPayementBusinessProcess.OrderOTO:
                    // EntityId is treated as the order Id, and only orders with IsActive true can
                    // match.
                    var order = _orderRepository.FirstOrDefault(o => o.Id == paymentRecord.EntityId && o.IsActive == true);
                    AcquisitionPromoCodeLog acquisitionLog = null;
                    // The acquisition promo log is looked up only when the order references one;
                    // otherwise null is passed on to the subflow.
                    if (order.AcquisitionPromoCodeLogId.HasValue)
                        acquisitionLog = _acquisitionPromoCodeLogService.GetById(order.AcquisitionPromoCodeLogId.Value);

                    ReferralCodeLog crmLog = null;
                    // The referral log follows the same rule: it is loaded only if the order holds
                    // a ReferralCodelogId, and stays null otherwise.
                    if (order.ReferralCodelogId.HasValue)
                        crmLog = _referralCodeLogService.GetById(order.ReferralCodelogId.Value);

                    // The subflow receives the payment record and the raw HyperPay response along
                    // with both optional logs, and returns the updated order used by every later
                    // step in this branch.
                    FullOrderDTO updatedOrder = await orderService.CreateHuaweiOrderSubflow(order, acquisitionLog, crmLog, paymentRecord, baseResp, serviceLanguage);

                    // The null-conditional access means a missing submit result counts as not
                    // successful, so tokenization is skipped in that case.
                    if (updatedOrder.HuaweiSubmitOrderResult?.Code == APIResponseCodes.Success)
                        await this.UpdateTokenization(clientId, baseResp);

                    // The contract is sent whatever the submit result was, and the URL it returns
                    // becomes the redirect target for the client.
                    var huaweiContractUrl = await SendContract(updatedOrder, _commonSettings.CommonLinks.SignContractCallbackUrlSales);

                    // The contract zip is updated only after SendContract has completed, keyed by
                    // the updated order's Id.
                    await UpdateOrderContractZip(updatedOrder.Id);


                    // The response wraps the updated order in a FullOrderHyperpayDataDTO instead
                    // of returning the entity itself.
                    var hyperPayResponse = new ConfirmHyperPayResponse
                    {
                        Success = true,
                        RedirectToOriginWebsite = true,
                        ApiRoute = PhHelpers.GetRoutingApi(huaweiContractUrl, _commonSettings),
                        Data = new FullOrderHyperpayDataDTO(updatedOrder),

                    };

                    return hyperPayResponse;


                // Changing a home service package returns the plan grid produced by the plan
                // service as the response data.
                case BPCSPayementBusinessProcess.ChangeHomeServicePackage:
                    var plans = new List<PrimaryPlanGridView>();

                    // The list starts empty, but the subflow's result replaces it, so it may still
                    // be null afterwards, which the check below allows for.
                    try
                    {
                        plans = await _huaweiPlanService.ChangeHomeServicePackageSubFlow(paymentRecord, baseResp,
                                                clientId, serviceLanguage);
                    }
                    catch (Exception e)
                    {
                        // Writes the exception to the console before rethrowing. The bare throw
                        // keeps the original exception and stack trace for the caller.
                        Console.WriteLine(e.Message + " " + e.StackTrace);
                        throw;
                    }

                    // Only the first plan's FBB order is examined. A null list, an empty list, or
                    // a missing order or result skips both updates.
                    if (plans?.Any() == true && plans[0]?.FBBOrder?.HuaweiSubmitOrderResult?.Code == APIResponseCodes.Success)
                    {
                        // Records the payment method and the device payment method on the Huawei
                        // order before tokenization is updated.
                        await this.UpdateHuaweiOrderPayment(plans[0].FBBOrder.Id, paymentRecord.MethodOfPayment,
                            paymentRecord.DeviceMethodOfPayment);

                        await this.UpdateTokenization(clientId, baseResp);
                    }

                    // The success callback URL is built from the configured OTO template and the
                    // payment Id.
                    var changeHomeServicePackageResponse = new ConfirmChangeHomeServicePackageResponse
                    {
                        Success = true,
                        RedirectToOriginWebsite = true,
                        ApiRoute = PhHelpers.GetRoutingApi(_urlFormat.Link(urlTemplate: _commonSettings.PhOrderRelated.FBB.ChangeHomeServicePackageSuccessCallbackUrl_OTO,
                                                                            paymentId: paymentRecord.Id.ToString(),
                                                                            new UrlFormatPairs[]
                                                                            {
                                                                                new UrlFormatPairs()
                                                                                {
                                                                                    // Supplies a pair that maps the {{BasketPackageId}}
                                                                                    // placeholder to the payment's EntityId.
                                                                                    VariableTemplate = "{{BasketPackageId}}",
                                                                                    Value = paymentRecord.EntityId.ToString()
                                                                                },

                                                                            }), _commonSettings),
                        Data = plans,
                    };

                    return changeHomeServicePackageResponse;

                // The braces scope the consolidated result variable to this case.
                case BPCSPayementBusinessProcess.ChangeMobileServicePackage:
                    {
                        var consolidatedMobilePackageInformation = await _huaweiPlanService.ChangeMobileServicePackageSubFlow(paymentRecord, baseResp,
                                                                            clientId, serviceLanguage);

                        // Success here means either the submit-order code is a success or the
                        // RetCode of the additional-service subscription equals
                        // huaweiRetCodeSuccess. A null result skips the updates.
                        if (consolidatedMobilePackageInformation != null &&
                                            ((consolidatedMobilePackageInformation.HuaweiSubmitOrderResult?.Code == APIResponseCodes.Success)
                                            ||

                                            (consolidatedMobilePackageInformation.SubscribeAdditionalServiceResponse?.Result?.ResultHeader?.RetCode == huaweiRetCodeSuccess)
                                            )

                            )
                        {
                            // Unlike the home branch, the order payment update runs only when a
                            // device method of payment is present.
                            if (paymentRecord.DeviceMethodOfPayment.IsNotNull())
                                await this.UpdateHuaweiOrderPayment(consolidatedMobilePackageInformation.Id,
                                    paymentRecord.MethodOfPayment, paymentRecord.DeviceMethodOfPayment);

                            // Tokenization is updated on any success, even when the payment update
                            // above was skipped.
                            await this.UpdateTokenization(clientId, baseResp);
                        }

                        // The mobile callback link passes null for the placeholder pairs, so only
                        // the template and payment Id shape the URL.
                        return new ConfirmChangeMobilePackageResponse
                        {
                            Success = true,
                            RedirectToOriginWebsite = true,
                            ApiRoute = PhHelpers.GetRoutingApi(_urlFormat.Link(urlTemplate: _commonSettings.PhOrderRelated.MOB.ChangeMobilePackageSuccessCallbackUrl_OTO,
                                                                                paymentId: paymentRecord.Id.ToString(), null)
                                                                        , _commonSettings),
                            Data = consolidatedMobilePackageInformation,
                        };
                    }
            }

            // A business process that no case handles gets a newly constructed response with none
            // of the branch fields set.
            return new ConfirmHyperPayResponse();
        }
    }
}
