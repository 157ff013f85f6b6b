/*
 * Builds the mobile profile summary for a client's primary line. It loads the client, its
 * nationality, the primary line, the order behind that line and the order's plan through the unit
 * of work, then maps them into a ClientProfileMobile. For new orders it first asks the security
 * PIN service for a hint; that hint and the client's failed attempt count decide the profile type.
 * If the number is a WOB line, the plan name and description are replaced with those of the plan
 * matching the offering reported by GetOfferingInfo. Any exception is logged and rethrown as a
 * BusinessRuleException.
 */
using AutoMapper;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;
using TorroRex.Entities.Database.Models;
using System.Text.Json;
using DocumentFormat.OpenXml.Office2016.Excel;
using DocumentFormat.OpenXml.EMMA;
using TorroRex.Entities.API.Models.IMS;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Services.Services.CommonUtilities.Huawei;
using TorroRex.Entities.API.Models.OTOModels.Response;
using TorroRex.Services.Services.CommonServices.OtoOrderTracking;
using TorroRex.Entities.Enums;
using TorroRex.Entities.API.Models.WOBModels.Response;
using TorroRex.Entities.API.Models.OTOModels.Request;
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.GenericResponseModels.Response;
using TorroRex.Entities.API.Models.OCSModels.Request;
using TorroRex.Entities.API.Models.OCSModels.Response;
using TorroRex.Entities.API.Models.ConfigModels;
using TorroRex.Entities.API.Models.CheckOutModels.Response;
using TorroRex.Entities.API.Models.AccountManagementModels.Account_Management_Brirero_Plans;
using TorroRex.Entities.Enums.Customer;
using TorroRex.Entities.API.Models.SecurityPINModels;
using TorroRex.Services.Services.CommonUtilities.SecurityPIN;
using TorroRex.Entities.API.Models.Security;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.Extensions;
using Bss;
using MySqlX.XDevAPI.Relational;
using TorroRex.Entities.API.Models.ImportClient;
using TorroRex.Repositories.Helper;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// Class ClientService.
    /// Implements the <see cref="TorroRex.Services.Base.BaseService" />
    /// Implements the <see cref="TorroRex.Services.Services.Contracts.IClientService" />
    /// </summary>
    /// <seealso cref="TorroRex.Services.Base.BaseService" />
    /// <seealso cref="TorroRex.Services.Services.Contracts.IClientService" />
    public partial class ClientService : BaseService, IClientService
    {


        /// <summary>
        /// Gets the primary line information and primary line summary for mobile response.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="primaryClientId">The primary client identifier.</param>
        /// <param name="language">The language.</param>
        /// <returns>Task&lt;ClientProfileMobile&gt;.</returns>
        /// <exception cref="BusinessRuleException">Error_GetProfileSummary</exception>
        public async Task<ClientProfileMobile> GetProfileSummaryMobile(int? clientId, int? primaryClientId, ServiceLanguage language)
        {
            // If any lookup below returns null, the next member access throws, and the catch block
            // turns that into a BusinessRuleException.
            try
            {
                // The client is found by clientId, while the line and order come from
                // primaryClientId. The email and failed attempts therefore belong to the first
                // client, and the number, SIM and plan to the primary client.
                var client = await uow.ClientRepository.FindOneAsync(p => p.Id == clientId);

                var nationality = await uow.NationalityRepository.FindOneAsync(p => p.Id == client.NationalityId);

                var primaryLine = await uow.ClientMsisdnRepository.FindOneAsync(p => p.ClientId == primaryClientId && p.IsPrimary);

                var order = await uow.OtoOrderRepository.FindOneAsync(p => p.Id == primaryLine.OrderId);


                // The SIM type is kept only for SIM orders; otherwise it stays null, which later
                // yields an empty SIMCardType.
                SimType? simType = order.Type.IsSIMOrder() ? order.SimType : null;

                var plan = await uow.PrimaryPlanRepository.FindOneAsync(p => p.Id == order.PrimaryPlanId);

                // Plan upgrade orders also force GetHuaweiSecPin to null and the profile type to
                // NonPrivilegedWithNoKYCUpdate below.
                bool disableChangePlan = order.Type == OrderType.PLANUPGRADE;
                // Stays null unless the order type is NEW, and a null hint gives PrivilegedWithKYC
                // for non-upgrade orders.
                SecurityPINHintResponseDTO hint = null;
                if (order.Type == OrderType.NEW)
                {
                    // Saudi and GCC nationals get one ID type label; every other category,
                    // visitors included, gets the Iqama label.
                    var secGetPinRequest = new GetAccountSecurityStructure
                    {
                        customeridtype = nationality.CustomerTypeId == (int)NationalityCategory.Saudi || nationality.CustomerTypeId == (int)NationalityCategory.GCC ? "Saudi or GCC Nationals" : "Iqama Card"

                    };

                    // Visitors take the ID number of the client registered under the order's
                    // MSISDN.
                    if (nationality.CustomerTypeId == (int)NationalityCategory.Visitors)
                    {
                        var customer = await uow.ClientRepository.GetClientByMsisdn(order.MSISDN);
                        secGetPinRequest.customeridnumber = customer.IDNumber;
                    }
                    else
                    {
                        // Non-visitors use the enterprise ID or the Sahl activation ID; if neither
                        // flag is set, customeridnumber is left unset.
                        if (order.IsEnterpriseOrder)
                        {
                            secGetPinRequest.customeridnumber = order.EnterpriseId.ToString();
                        }
                        else if (order.IsActivationBySahlAppointmentAndCallBack)
                        {
                            secGetPinRequest.customeridnumber = order.NationalIDOrIqamaID;
                        }

                    }
                    // The order's BSS transaction id is passed along with the request.
                    hint = await uow.SecurityPINService.GetClientHInt(secGetPinRequest, order.BSSTransactionId);
                }


                // GetHuaweiSecPin is null for plan upgrades and true for non-Saudi/GCC customers.
                // For Saudi/GCC it is false for enterprise orders or Sahl activations whose ID has
                // '1' as its third character. For example, "121…" gives false and "102…" gives
                // true. ProfileType gives PrivilegedWithKYC when there is no hint or fewer than 3
                // failed attempts, so a hint with 3 failures gives NonPrivilegedWithKYCUpdate.
                var profile = new ClientProfileMobile()
                {
                    GetHuaweiSecPin = disableChangePlan ? null : nationality.CustomerTypeId == (int)NationalityCategory.Saudi || nationality.CustomerTypeId == (int)NationalityCategory.GCC ? (order.IsEnterpriseOrder || (order.IsActivationBySahlAppointmentAndCallBack && order.NationalIDOrIqamaID?.Length > 2 && order.NationalIDOrIqamaID[2] == '1') ? false : true) : true,
                    CanMigrateToKyc = false,
                    EmailAddress = client.Email,
                    IsIdentityUpdateAllowed = false,
                    IsPhoneUpdateAllowed = false,
                    IsVerified = false,
                    Msisdn = order.MSISDN,
                    SIMCardType = simType.IsNotNull() ? simType.Value.GetDescription(language.ToString()) : "",
                    PlanDescription = language == ServiceLanguage.En ? plan.Description : plan.DescriptionAr,
                    PlanName = language == ServiceLanguage.En ? plan.Name : plan.NameAr,
                    LineIdToHide = primaryLine.Id,
                    IsContractEnded = false,
                    DisableChangePlan = disableChangePlan,
                    ProfileType = disableChangePlan ? ProfileType.NonPrivilegedWithNoKYCUpdate : hint == null ? ProfileType.PrivilegedWithKYC : client.FailedAttempts < 3 ? ProfileType.PrivilegedWithKYC : ProfileType.NonPrivilegedWithKYCUpdate
                };
                // The WOB check uses the MSISDN copied from the order into the profile.
                var created = await uow.ValidateWOBOwnershipService.IsWOBLine(profile.Msisdn);
                if (created)
                {
                    var response = await uow.CommonService.GetOfferingInfo(new GetOfferingInfoRequest()
                    {
                        ValidationType = 2,
                        Msisdn = profile.Msisdn.Number
                    });

                    // The plan is overridden only on an OK error code with a non-empty offering
                    // id; otherwise the order's plan text remains.
                    if (response is not null && response.ErrorCode == (int)HttpCode.Ok && !String.IsNullOrEmpty(response.OfferingId))
                    {
                        plan = await uow.PrimaryPlanRepository.FindOneAsync(p => p.OfferingId == response.OfferingId);
                        // When no plan has that offering id, the order plan's name and description
                        // set above are kept.
                        if (plan != null)
                        {
                            profile.PlanDescription = language == ServiceLanguage.En ? plan.Description : plan.DescriptionAr;
                            profile.PlanName = language == ServiceLanguage.En ? plan.Name : plan.NameAr;
                        }
                    }
                }
                return profile;
            }
            catch (Exception ex)
            {
                // The failure goes to the action log first, and the original exception is kept as
                // the inner exception of the BusinessRuleException.
                await uow.SaveActionLogs(ActionLogs.GetLogMessage(nameof(GetProfileSummary), ex));
                throw new BusinessRuleException(nameof(Error.Error_GetProfileSummary), ex);
            }
        }
    }
}
