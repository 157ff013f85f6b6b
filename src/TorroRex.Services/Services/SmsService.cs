/*
 * Sends SMS over SMPP through one of two configured gateways and records the outcome through
 * repositories. Each send picks the gateway with IsInMobilyRange, then connects, binds as a
 * transceiver, submits the text as UCS2 parts and disconnects in a finally block. The
 * request-based Send uses the shared _client and stores a SmsPhoneNumber record with its part IDs.
 * It also asks for delivery receipts, which arrive through OnDeliverSmTracking and update part and
 * message status. The string-based Send builds a fresh client per call and only records an
 * SmsMessage after the gateway accepts it. Repositories come from a new DI scope per call or per
 * receipt.
 */
using Inetlab.SMPP;
using Inetlab.SMPP.PDU;
using Inetlab.SMPP.Common;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Entities.API.Models.SmsModels;
using TorroRex.Common.Configuration;
using TorroRex.Common.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Database.Models;
using TorroRex.Services.Base;

namespace TorroRex.Services.Services
{
    public class SmsService : ISmsService
    {
        /// <summary>
        /// Holds both gateway settings blocks, Smpp and mobily_Smpp, with address, port, SystemId,
        /// Password and SourceNumber, plus the Mobily_MSISDN_Ranges list read by IsInMobilyRange.
        /// </summary>
        private readonly ConfigurationSettings _config;
        /// <summary>
        /// Opens a new scope for each send, lookup or receipt, so repositories resolved from it
        /// live only as long as that one operation.
        /// </summary>
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ILogger<SmsService> _logger;
        /// <summary>
        /// Single SMPP client shared by every call of the request-based Send on this instance. It
        /// carries the delivery-receipt handler, so receipts are tracked only for messages sent
        /// through it.
        /// </summary>
        private readonly SmppClient _client;
        /// <summary>
        /// Submit status treated as success in addition to ESME_ROK; it is compared against the
        /// response status cast to int.
        /// </summary>
        private const int Static_SMS_Success = 1358;
        /// <summary>
        /// Sets no fields, so config, scope factory, logger and client all stay null in an instance
        /// built this way.
        /// </summary>
        public SmsService()
        {
        }

        public SmsService(IServiceScopeFactory scopeFactory, ILogger<SmsService> logger,
            IOptions<ConfigurationSettings> config)
        {
            _config = config.Value;
            _scopeFactory = scopeFactory;
            _logger = logger;
            _client = new SmppClient();
            // Connect attempts on this client give up after 15 seconds.
            _client.ConnectionTimeout = TimeSpan.FromSeconds(15);
            // Subscribed once for the lifetime of the instance. Receipt PDUs reach
            // OnDeliverSmTracking only while some Send call holds _client connected.
            _client.evDeliverSm += OnDeliverSmTracking;
        }

        /// <summary>
        /// Returns a status string for the normal outcomes: bad prefix, sent with a record ID, or
        /// refused by the gateway. It throws KSAException for a connect failure (SMS_001), a bind
        /// failure (SMS_002) and any other error (SMS_003).
        /// </summary>
        public async Task<string> Send(SendSMSRequestModel request)
        {

            // This check runs before the try, so a null number surfaces as a plain
            // NullReferenceException from IsNumberValid rather than as a KSAException.
            if (!IsNumberValid(request.LaunchContactNumber))
                return "Destination number is of invalid format. Sms will not be sent.";

            using (var scope = _scopeFactory.CreateScope())
            {
                var smsPhoneNumberRepository = scope.ServiceProvider.GetSmsPhoneNumberRepository();
                string result = null;

                try
                {
                    // Both branches follow the same steps and differ only in the settings block:
                    // mobily_Smpp for numbers inside the configured ranges, Smpp for all others.
                    if (IsInMobilyRange(request.LaunchContactNumber))
                    {
                        if (await _client.ConnectAsync(_config.mobily_Smpp.IP, _config.mobily_Smpp.Port))
                        {
                            // Transceiver mode lets one session both submit messages and receive
                            // the deliver_sm receipts handled by OnDeliverSmTracking.
                            var bind = await _client.BindAsync(_config.mobily_Smpp.SystemId,
                                _config.mobily_Smpp.Password, ConnectionMode.Transceiver);
                            _logger.LogInformation("mobily_Smpp bind to client Status: {0}", bind.Header.Status);
                            if (bind.Header.Status == CommandStatus.ESME_ROK)
                            {
                                // The record is stored as Submitted before anything is sent. If
                                // submission fails or throws, it stays Submitted and its ID is
                                // never returned.
                                var phone = await smsPhoneNumberRepository.Add(new SmsPhoneNumber
                                {
                                    SerialNumber = request.SerialNumber,
                                    Timestamp = DateTime.Now,
                                    PhoneNumber = request.LaunchContactNumber,
                                    Status = SentSmsStatus.Submitted
                                });
                                _logger.LogTrace("Created sms record");
                                // Create splits the text into as many submit_sm parts as UCS2
                                // encoding needs, and each part asks the gateway for a receipt on
                                // both success and failure.
                                var parts = SMS.ForSubmit()
                                    .From(_config.mobily_Smpp.SourceNumber)
                                    .To(request.LaunchContactNumber)
                                    .Coding(DataCodings.UCS2)
                                    .DeliveryReceipt(SMSCDeliveryReceipt.SuccessOrFailure)
                                    .Text(request.Message)
                                    .Create(_client);

                                // Gives each part a fresh sequence number from this client's
                                // generator, so the gateway's responses can be paired with their
                                // parts on the session.
                                foreach (var smsPart in parts)
                                    smsPart.Header.Sequence = _client.SequenceGenerator.NextSequenceNumber();

                                // SubmitAsync sends every part and returns their responses, whose
                                // status and MessageId drive the checks below.
                                var responses = await _client.SubmitAsync(parts);
                                _logger.LogTrace("Submitted SMS");
                                _logger.LogInformation("Submitte SMS all Response Status : {0}",
                                    string.Join(",", responses?.Select(x => x.Header.Status)));
                                // One accepted part is enough. With responses ROK, ROK and an
                                // error, the message counts as sent and all three MessageIds are
                                // saved, including the one from the refused part.
                                if (responses.Any(x => x.Header.Status == CommandStatus.ESME_ROK || (int)x.Header.Status == Static_SMS_Success))
                                {
                                    // Saving the part IDs lets later receipts, which carry the
                                    // gateway's message ID, be traced back to this record through
                                    // UpdateMessagePartStatus.
                                    await smsPhoneNumberRepository.SaveMessagePartIds(phone.Id,
                                        responses.Select(s => s.MessageId).ToList());
                                    _logger.LogTrace("Saved message parts");
                                    // Marks the whole record Sent; OnDeliverSmTracking moves it to
                                    // Delivered once every part is reported delivered.
                                    await smsPhoneNumberRepository.UpdateMessageStatus(phone.Id, SentSmsStatus.Sent);
                                    _logger.LogTrace("Updated message status");

                                    result = $"Message sent. Record ID:  {phone.Id}";
                                }
                                else
                                {
                                    // Every part was refused. The record stays Submitted and the
                                    // caller gets this string rather than an exception.
                                    result = "Message sending failed.";
                                }
                            }
                            else
                            {
                                // Disconnects before throwing. The finally block checks the status
                                // again and disconnects only if the client is still open or bound.
                                await _client.DisconnectAsync();
                                _logger.LogError("Bind failed");
                                throw new KSAException(KSAExceptionCode.SMS.SMS_002);
                            }
                        }
                        else
                        {
                            _logger.LogError("Connect failed");
                            throw new KSAException(KSAExceptionCode.SMS.SMS_001);
                        }
                    }
                    else
                    {
                        if (await _client.ConnectAsync(_config.Smpp.IP, _config.Smpp.Port))
                        {
                            var bind = await _client.BindAsync(_config.Smpp.SystemId,
                                _config.Smpp.Password, ConnectionMode.Transceiver);
                            _logger.LogInformation("Smpp bind to client Status: {0}", bind.Header.Status);
                            if (bind.Header.Status == CommandStatus.ESME_ROK)
                            {
                                var phone = await smsPhoneNumberRepository.Add(new SmsPhoneNumber
                                {
                                    SerialNumber = request.SerialNumber,
                                    Timestamp = DateTime.Now,
                                    PhoneNumber = request.LaunchContactNumber,
                                    Status = SentSmsStatus.Submitted
                                });
                                _logger.LogTrace("Created sms record");
                                var parts = SMS.ForSubmit().From(_config.Smpp.SourceNumber)
                                    .To(request.LaunchContactNumber)
                                    .Coding(DataCodings.UCS2)
                                    .DeliveryReceipt(SMSCDeliveryReceipt.SuccessOrFailure)
                                    .Text(request.Message)
                                    .Create(_client);

                                foreach (var smsPart in parts)
                                    smsPart.Header.Sequence = _client.SequenceGenerator.NextSequenceNumber();

                                var responses = await _client.SubmitAsync(parts);
                                _logger.LogTrace("Submitted SMS");
                                _logger.LogInformation("Submitte SMS all Response Status : {0}",
                                    string.Join(",", responses?.Select(x => x.Header.Status)));
                                if (responses.Any(x => x.Header.Status == CommandStatus.ESME_ROK || (int)x.Header.Status == Static_SMS_Success))
                                {
                                    await smsPhoneNumberRepository.SaveMessagePartIds(phone.Id,
                                        responses.Select(s => s.MessageId).ToList());
                                    _logger.LogTrace("Saved message parts");
                                    await smsPhoneNumberRepository.UpdateMessageStatus(phone.Id, SentSmsStatus.Sent);
                                    _logger.LogTrace("Updated message status");

                                    result = $"Message sent. Record ID:  {phone.Id}";
                                }
                                else
                                {
                                    result = "Message sending failed.";
                                }
                            }
                            else
                            {
                                await _client.DisconnectAsync();
                                _logger.LogError("Bind failed");
                                throw new KSAException(KSAExceptionCode.SMS.SMS_002);
                            }
                        }
                        else
                        {
                            _logger.LogError("Connect failed");
                            throw new KSAException(KSAExceptionCode.SMS.SMS_001);
                        }
                    }
                }
                catch (Exception e) when (e.GetType() != typeof(KSAException))
                {
                    // An exception whose exact type is KSAException passes through unchanged. Any
                    // other exception, including a subclass of KSAException, is wrapped as SMS_003
                    // and keeps only its message text.
                    throw new KSAException(KSAExceptionCode.SMS.SMS_003, e.Message);
                }
                finally
                {
                    // Runs on every path, success or throw, so the shared client is released at
                    // the end of each call.
                    if (_client.Status == ConnectionStatus.Open || _client.Status == ConnectionStatus.Bound)
                    {
                        await _client.DisconnectAsync();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Uses its own SmppClient for each call, so concurrent calls do not share a session. With
        /// no receipt handler and no receipt request, delivery is not tracked. Unlike the
        /// request-based Send, it skips the prefix check, stores a record only after acceptance and
        /// throws SMS_004 instead of returning a failure string.
        /// </summary>
        public async Task Send(string destination, string messageBody)
        {           
            using (var scope = _scopeFactory.CreateScope())
            {
                var smsMessageRepository = scope.ServiceProvider.GetSmsMessageRepository();

                // Disposed at the end of the using block, after the finally block below has
                // disconnected it.
                using (var client = new SmppClient())
                {
                    client.ConnectionTimeout = TimeSpan.FromSeconds(15);

                    try
                    {
                        if (IsInMobilyRange(destination))
                        {
                            if (await client.ConnectAsync(_config.mobily_Smpp.IP, _config.mobily_Smpp.Port))
                            {
                                _logger.LogInformation("Connected to mobily_Smpp client: {ip}:{port}", _config.mobily_Smpp.IP, _config.mobily_Smpp.Port);
                                var bind = await client.BindAsync(_config.mobily_Smpp.SystemId,
                                    _config.mobily_Smpp.Password, ConnectionMode.Transceiver);
                                _logger.LogInformation("mobily_Smpp bind to client Status: {0}", bind.Header.Status);
                                if (bind.Header.Status == CommandStatus.ESME_ROK)
                                {
                                    _logger.LogInformation("mobily_Smpp bind to client successfull");
                                    // Parts are submitted straight from the builder, without
                                    // explicit sequence numbers and without asking for a delivery
                                    // receipt.
                                    var responses = await client.SubmitAsync(SMS.ForSubmit()
                                        .From(_config.mobily_Smpp.SourceNumber)
                                        .To(destination)
                                        .Coding(DataCodings.UCS2)
                                        .Text(messageBody));
                                    _logger.LogInformation("Submitte SMS all Response Status : {0}",
                                    string.Join(",", responses?.Select(x => x.Header.Status)));
                                    // As in the other Send, one accepted part is enough. Nothing
                                    // is stored when every part is refused.
                                    if (responses.Any(x => x.Header.Status == CommandStatus.ESME_ROK || (int)x.Header.Status == Static_SMS_Success))
                                    {
                                       // The message is stored only after the gateway accepts it,
                                       // so a failed attempt leaves no SmsMessage row.
                                       var message = await smsMessageRepository.Add(new SmsMessage()
                                        {
                                            MessageBody = messageBody,
                                            Timestamp = DateTime.Now,
                                            Destination = destination
                                        });
                                        _logger.LogInformation("Submitted SMS, record Id: {id} ", message.Id);

                                    }
                                    else
                                    {
                                        _logger.LogError("Submitted SMS failed");
                                        throw new KSAException(KSAExceptionCode.SMS.SMS_004);
                                    }
                                }
                                else
                                {
                                    await client.DisconnectAsync();
                                    _logger.LogError("Bind failed");
                                    throw new KSAException(KSAExceptionCode.SMS.SMS_002);
                                }
                            }
                            else
                            {
                                _logger.LogError("Connect failed");
                                throw new KSAException(KSAExceptionCode.SMS.SMS_001);
                            }
                        }
                        else
                        {
                            if (await client.ConnectAsync(_config.Smpp.IP, _config.Smpp.Port))
                            {
                                _logger.LogInformation("Connected to smpp client: {ip}:{port}", _config.Smpp.IP, _config.Smpp.Port);
                                var bind = await client.BindAsync(_config.Smpp.SystemId,
                                _config.Smpp.Password, ConnectionMode.Transceiver);
                                _logger.LogInformation("Smpp bind to client Status: {0}", bind.Header.Status);
                                if (bind.Header.Status == CommandStatus.ESME_ROK)
                                {
                                    _logger.LogInformation("Smpp bind to client successfull");
                                    var responses = await client.SubmitAsync(SMS.ForSubmit()
                                        .From(_config.Smpp.SourceNumber)
                                        .To(destination)
                                        .Coding(DataCodings.UCS2)
                                        .Text(messageBody));
                                    _logger.LogInformation("Submitte SMS all Response Status : {0}",
                                    string.Join(",", responses?.Select(x => x.Header.Status)));
                                    if (responses.Any(x => x.Header.Status == CommandStatus.ESME_ROK || (int)x.Header.Status == Static_SMS_Success))
                                    {
                                       var message = await smsMessageRepository.Add(new SmsMessage()
                                        {
                                            MessageBody = messageBody,
                                            Timestamp = DateTime.Now,
                                            Destination = destination
                                        });
                                        _logger.LogInformation("Submitted SMS, record Id: {id} ", message.Id);

                                    }
                                    else
                                    {
                                        _logger.LogError("Submitted SMS failed");
                                        throw new KSAException(KSAExceptionCode.SMS.SMS_004);
                                    }
                                }
                                else
                                {
                                    await client.DisconnectAsync();
                                    _logger.LogError("Bind failed");
                                    throw new KSAException(KSAExceptionCode.SMS.SMS_002);
                                }
                            }
                            else
                            {
                                _logger.LogError("Connect failed");
                                throw new KSAException(KSAExceptionCode.SMS.SMS_001);
                            }
                        }
                    }
                    catch (Exception e) when (e.GetType() != typeof(KSAException))
                    {
                        // Logs the full exception here because the wrapped KSAException keeps only
                        // its message text.
                        _logger.LogError(e, "Error during sms sending attempt: ");
                        throw new KSAException(KSAExceptionCode.SMS.SMS_003, e.Message);
                    }
                    finally
                    {
                        if (client.Status == ConnectionStatus.Open || client.Status == ConnectionStatus.Bound)
                        {
                            await client.DisconnectAsync();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Delegates to the phone number repository inside a fresh scope; the repository decides
        /// what counts as present.
        /// </summary>
        public async Task<bool> IsPresent(string msisdn)
        {
            using (var scope = _scopeFactory.CreateScope())
            {
                var smsRepository = scope.ServiceProvider.GetSmsPhoneNumberRepository();
                return await smsRepository.IsPresent(msisdn);
            }
        }

        private bool IsNumberValid(string msisdn)
        {
            // Checks only the leading characters: "966512345678" passes and "0512345678" fails.
            // Length and non-digit content are not checked.
            return msisdn.StartsWith("9665");
        }

        /// <summary>
        /// Event handler for deliver_sm PDUs on _client. Because it is async void, nothing awaits
        /// it, and its try/catch turns status-update errors into a log entry plus an ErrorLogEntry
        /// record.
        /// </summary>
        private async void OnDeliverSmTracking(object o, DeliverSm deliverSm)
        {
            // Only delivery receipts are handled; other incoming deliver_sm messages are ignored.
            if (deliverSm.MessageType == MessageTypes.SMSCDeliveryReceipt)
            {
                using (var scope = _scopeFactory.CreateScope())
                {
                    var smsRepository = scope.ServiceProvider.GetSmsPhoneNumberRepository();
                    var errorRepository = scope.ServiceProvider.GetErrorLogRepository();

                    var messageId = deliverSm.Receipt.MessageId;
                    var status = deliverSm.Receipt.State;
                    _logger.LogTrace("Got receipt for message id {id}; Status {status}", messageId, status);

                    try
                    {
                        // Stores the mapped state on the part with this message ID and gets back
                        // the parts that the check below treats as one whole message.
                        var parts = await smsRepository.UpdateMessagePartStatus(messageId, MapFromInetlabStatus(status));
                        _logger.LogTrace("Updated message part status");
                        // The message becomes Delivered only when every returned part reports
                        // DeliveredToTerminal; any part in another state leaves it at Sent. An
                        // empty list passes All, and First then throws, which lands in the catch
                        // below.
                        if (parts.All(x => x.Status == SmppMessageState.DeliveredToTerminal))
                        {
                            await smsRepository.UpdateMessageStatus(parts.First().WholeMessageId, SentSmsStatus.Delivered);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Exception during delivery receipt processing: ");
                        // A receipt callback has no request context, so fixed placeholder values
                        // fill the request fields of the error record.
                        await errorRepository.Add(new ErrorLogEntry
                        {
                            Device = SessionTokenType.None,
                            UserName = "None",
                            RequestUrl = "None",
                            RequestParameters = "None",
                            ExceptionType = default(ExceptionType),
                            ExceptionMessage = e.Message,
                            StackTrace = e.StackTrace
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Maps the library's receipt state to the entity enum by matching name. Any value that is
        /// not listed falls to the default branch and becomes Scheduled.
        /// </summary>
        private SmppMessageState MapFromInetlabStatus(MessageState status)
        {
            switch (status)
            {
                case MessageState.Scheduled:
                    return SmppMessageState.Scheduled;
                case MessageState.Enroute:
                    return SmppMessageState.Enroute;
                case MessageState.DeliveredToTerminal:
                    return SmppMessageState.DeliveredToTerminal;
                case MessageState.NotDeliveredToTerminal:
                    return SmppMessageState.NotDeliveredToTerminal;
                case MessageState.Undeliverable:
                    return SmppMessageState.Undeliverable;
                case MessageState.Expired:
                    return SmppMessageState.Expired;
                case MessageState.Deleted:
                    return SmppMessageState.Deleted;
                case MessageState.Accepted:
                    return SmppMessageState.Accepted;
                case MessageState.Unknown:
                    return SmppMessageState.Unknown;
                default:
                    return SmppMessageState.Scheduled;
            }
        }

        /// <summary>
        /// Compares the number's last nine characters against each "start-end" entry in
        /// Mobily_MSISDN_Ranges, inclusive at both ends.
        /// </summary>
        public bool IsInMobilyRange(string destination)
        {
            // For "966512345678", only "512345678" is kept and it parses to 512345678. A string of
            // nine or fewer characters is parsed whole, and any text that does not parse as a long
            // gives false.
            if (!long.TryParse(destination.Length > 9 ? destination.Substring(destination.Length - 9) : destination, out var destinationNumber))
                return false;

            foreach (var mobilyNumbersRange in _config.Mobily_MSISDN_Ranges)
            {
                // An entry that does not split into exactly two parseable numbers is skipped
                // rather than failing the check. With an entry "500000000-599999999", the value
                // 512345678 matches, and the first matching entry returns true.
                var split = mobilyNumbersRange.Split('-');
                if (split.Length == 2 && long.TryParse(split[0], out var start) && long.TryParse(split[1], out var end) &&
                    destinationNumber >= start && destinationNumber <= end)
                {
                    return true;
                }
            }

            return false;
        }

    }
}
