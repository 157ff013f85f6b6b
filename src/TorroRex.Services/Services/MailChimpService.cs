/*
 * Adds or updates a subscriber in one of three MailChimp audiences: registration, SIM order and
 * SIM activation. Each method reads the API key and audience id from configuration and builds a
 * subscribed member from the lowercased, HTML-encoded email. It attaches HTML-encoded merge fields
 * only for values that are present and sends the member with AddOrUpdateAsync. Any exception,
 * whether from bad input or from the API, is logged at trace level and becomes a null result, so
 * callers must treat null as failure rather than expect a throw.
 */
using MailChimp.Net;
using MailChimp.Net.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.ClientModels.Mobile;
using TorroRex.Entities.API.Models.MailChimpModel;
using TorroRex.Common.Configuration;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Threading.Tasks;

namespace TorroRex.Services.Services
{
    public class MailChimpService : BaseService, IMailChimpService
    {
        private readonly ILogger<MailChimpService> _logger;
        /// <summary>
        /// Alias for the settings held by BaseService. The key and audience ids are read from it on
        /// every call, not cached in fields.
        /// </summary>
        private ConfigurationSettings AppSettings => _config;
        public MailChimpService(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {
            _logger = serviceProvider.GetRequiredService<ILogger<MailChimpService>>();
        }
        /// <summary>
        /// Targets the registration audience and sends nationality, contact number, first name and
        /// last name. Returns the member MailChimp reports back, or null if anything failed.
        /// </summary>
        public async Task<Member> MemberAddOrUpdateAsync(MemberDTO client)
        {
            Member member = null;
            try
            {
                string apiKey = AppSettings.MailChimpConfig.ApiKey;
                string audienceId = AppSettings.MailChimpConfig.RegisterationAudienceId;

                // A new manager is created on each call from the configured key, so no client is
                // shared between calls or methods.
                MailChimpManager manager = new MailChimpManager(apiKey);

                Member newMember = new Member()
                {
                    EmailAddress = System.Web.HttpUtility.HtmlEncode(client.Email.ToLower()),
                    Status = Status.Subscribed,
                    StatusIfNew = Status.Subscribed
                };
                // Blank values are skipped rather than sent as empty fields. Each value is
                // HTML-encoded, so a nationality of "A&B" is stored as "A&amp;B".
                if (!string.IsNullOrWhiteSpace(client.Nationality))
                {
                    newMember.MergeFields.Add("NTNLY", System.Web.HttpUtility.HtmlEncode(client.Nationality));

                }

                if (!string.IsNullOrWhiteSpace(client.ContactNumber))
                {
                    newMember.MergeFields.Add("CONTACTNUM", System.Web.HttpUtility.HtmlEncode(client.ContactNumber));

                }

                if (!string.IsNullOrWhiteSpace(client.FirstName))
                {
                    newMember.MergeFields.Add("FNAME", System.Web.HttpUtility.HtmlEncode(client.FirstName));
                }
                if (!string.IsNullOrWhiteSpace(client.LastName))
                {
                    newMember.MergeFields.Add("LNAME", System.Web.HttpUtility.HtmlEncode(client.LastName));
                }

                member = await manager.Members.AddOrUpdateAsync(audienceId, newMember);
            }
            catch (Exception ex)
            {
                // Logged at Trace, the lowest level, so the failure only shows where trace logging
                // is enabled for this category.
                _logger.LogTrace(ex, "Error add or update member MailChimp");
            }

            return member;
        }
        /// <summary>
        /// Same flow as registration but against the SIM order audience, with address and booked
        /// number in place of the name fields.
        /// </summary>
        public async Task<Member> OrderSimAddOrUpdateAsync(SimOrderData simOrder)
        {
            Member member = null;
            try
            {
                string apiKey = AppSettings.MailChimpConfig.ApiKey;
                string audienceId = AppSettings.MailChimpConfig.SimOrderAudienceId;

                MailChimpManager manager = new MailChimpManager(apiKey);

                Member newMember = new Member()
                {
                    EmailAddress = System.Web.HttpUtility.HtmlEncode(simOrder.Email.ToLower()),
                    Status = Status.Subscribed,
                    StatusIfNew = Status.Subscribed
                };
                if (!string.IsNullOrWhiteSpace(simOrder.Nationality))
                {
                    newMember.MergeFields.Add("NTNLY", System.Web.HttpUtility.HtmlEncode(simOrder.Nationality));

                }
                if (!string.IsNullOrWhiteSpace(simOrder.ContactNumber))
                {
                    newMember.MergeFields.Add("CONTACTNUM", System.Web.HttpUtility.HtmlEncode(simOrder.ContactNumber));

                }
                if (!string.IsNullOrWhiteSpace(simOrder.Address))
                {
                    newMember.MergeFields.Add("ADDRESS", System.Web.HttpUtility.HtmlEncode(simOrder.Address));
                }
                if (!string.IsNullOrWhiteSpace(simOrder.BookedNumber))
                {
                    newMember.MergeFields.Add("BOOKEDNUM", System.Web.HttpUtility.HtmlEncode(simOrder.BookedNumber));
                }
                member = await manager.Members.AddOrUpdateAsync(audienceId, newMember);
            }
            catch (Exception ex)
            {
                _logger.LogTrace(ex, "Error add or update order sim  MailChimp");
            }

            return member;
        }
        /// <summary>
        /// Same flow against the SIM activation audience, sending the widest set of merge fields:
        /// names, booked number, birth date, eSIM value and address, besides nationality and
        /// contact number.
        /// </summary>
        public async Task<Member> ActivateSimAddOrUpdateAsync(SimActivateData simActivateData)
        {
            Member member = null;
            try
            {
                string apiKey = AppSettings.MailChimpConfig.ApiKey;
                string audienceId = AppSettings.MailChimpConfig.SimActivationAudienceId;

                MailChimpManager manager = new MailChimpManager(apiKey);

                Member newMember = new Member()
                {
                    EmailAddress = System.Web.HttpUtility.HtmlEncode(simActivateData.Email.ToLower()),
                    Status = Status.Subscribed,
                    StatusIfNew = Status.Subscribed
                };
                if (!string.IsNullOrWhiteSpace(simActivateData.Nationality))
                {
                    newMember.MergeFields.Add("NTNLY", System.Web.HttpUtility.HtmlEncode(simActivateData.Nationality));

                }
                if (!string.IsNullOrWhiteSpace(simActivateData.ContactNumber))
                {
                    newMember.MergeFields.Add("CONTACTNUM", System.Web.HttpUtility.HtmlEncode(simActivateData.ContactNumber));

                }
                if (!string.IsNullOrWhiteSpace(simActivateData.FirstName))
                {
                    newMember.MergeFields.Add("FNAME", System.Web.HttpUtility.HtmlEncode(simActivateData.FirstName));
                }
                if (!string.IsNullOrWhiteSpace(simActivateData.LastName))
                {
                    newMember.MergeFields.Add("LNAME", System.Web.HttpUtility.HtmlEncode(simActivateData.LastName));
                }
                if (!string.IsNullOrWhiteSpace(simActivateData.BookedNumber))
                {
                    newMember.MergeFields.Add("BOOKEDNUM", System.Web.HttpUtility.HtmlEncode(simActivateData.BookedNumber));
                }
                // Birth date is tested only for null, not for blankness, and is HTML-encoded
                // through its string form.
                if (simActivateData.DateOfBirth != null)
                {
                    newMember.MergeFields.Add("DOB", System.Web.HttpUtility.HtmlEncode(simActivateData.DateOfBirth));
                }
                if (!string.IsNullOrWhiteSpace(simActivateData.eSIM))
                {
                    newMember.MergeFields.Add("ESIMEMAIL", System.Web.HttpUtility.HtmlEncode(simActivateData.eSIM));
                }
                if (!string.IsNullOrWhiteSpace(simActivateData.Address))
                {
                    newMember.MergeFields.Add("ADDRESS", System.Web.HttpUtility.HtmlEncode(simActivateData.Address));
                }
                // The result replaces the null default only when this call returns; a thrown error
                // leaves member null.
                member = await manager.Members.AddOrUpdateAsync(audienceId, newMember);
            }
            catch (Exception ex)
            {
                _logger.LogTrace(ex, "Error add or update member MailChimp");
            }

            return member;
        }

    }
}
