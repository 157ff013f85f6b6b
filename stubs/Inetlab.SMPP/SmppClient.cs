// Stand-in for the Inetlab.SMPP library (not served by any registry here): an SMPP client with the members the
// project calls. It speaks a small line protocol over TCP to the SMSC stand-in (stubs/TorroRex.StandIns/SmscStandIn.cs):
// "BIND\t<systemId>\t<password>" and "SUBMIT\t<sequence>\t<from>\t<to>\t<coding>\t<receipt>\t<base64 text>",
// each answered by "RESP\t<status>\t<messageId>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Inetlab.SMPP.Common;
using Inetlab.SMPP.PDU;

namespace Inetlab.SMPP
{
    public delegate void DeliverSmEventHandler(object sender, DeliverSm data);

    public class SequenceGenerator
    {
        private int _sequence;

        public uint NextSequenceNumber()
        {
            return (uint)Interlocked.Increment(ref _sequence);
        }
    }

    public class SmppClient : IDisposable
    {
        private TcpClient _tcp;
        private StreamReader _reader;
        private StreamWriter _writer;

        public TimeSpan ConnectionTimeout { get; set; } = TimeSpan.FromSeconds(15);
        public ConnectionStatus Status { get; private set; } = ConnectionStatus.Closed;
        public SequenceGenerator SequenceGenerator { get; } = new SequenceGenerator();

        // Raised for delivery receipts; the SMSC stand-in sends none.
        public event DeliverSmEventHandler evDeliverSm;

        public async Task<bool> ConnectAsync(string host, int port)
        {
            try
            {
                _tcp = new TcpClient();
                using var timeout = new CancellationTokenSource(ConnectionTimeout);
                await _tcp.ConnectAsync(host, port, timeout.Token);
                var stream = _tcp.GetStream();
                _reader = new StreamReader(stream, Encoding.UTF8);
                _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                Status = ConnectionStatus.Open;
                return true;
            }
            catch (Exception) when (!(_tcp?.Connected ?? false))
            {
                Close();
                return false;
            }
        }

        /// <summary>
        /// The stub ignores mode, whereas in Inetlab.SMPP it chooses a transmitter, receiver or
        /// transceiver bind.
        /// </summary>
        public async Task<BindResp> BindAsync(string systemId, string password, ConnectionMode mode = ConnectionMode.Transceiver)
        {
            var (status, _) = await Send($"BIND\t{systemId}\t{password}");
            var response = new BindResp();
            response.Header.Status = status;
            if (status == CommandStatus.ESME_ROK)
            {
                Status = ConnectionStatus.Bound;
            }
            return response;
        }

        public async Task<IList<SubmitSmResp>> SubmitAsync(IEnumerable<SubmitSm> parts)
        {
            var responses = new List<SubmitSmResp>();
            foreach (var part in parts)
            {
                if (part.Header.Sequence == 0)
                {
                    part.Header.Sequence = SequenceGenerator.NextSequenceNumber();
                }
                var text = Convert.ToBase64String(Encoding.UTF8.GetBytes(part.Text ?? ""));
                var (status, messageId) = await Send($"SUBMIT\t{part.Header.Sequence}\t{part.SourceAddress}\t{part.DestinationAddress}\t{(int)part.DataCoding}\t{(int)part.DeliveryReceipt}\t{text}");
                var response = new SubmitSmResp { MessageId = messageId };
                response.Header.Status = status;
                response.Header.Sequence = part.Header.Sequence;
                responses.Add(response);
            }
            return responses;
        }

        public Task<IList<SubmitSmResp>> SubmitAsync(SubmitSmBuilder builder)
        {
            return SubmitAsync(builder.Create(this));
        }

        private async Task<(CommandStatus, string)> Send(string line)
        {
            if (Status == ConnectionStatus.Closed)
            {
                throw new InvalidOperationException("The SMPP client is not connected.");
            }
            await _writer.WriteLineAsync(line);
            var answer = await _reader.ReadLineAsync() ?? throw new IOException("The SMSC closed the connection.");
            var fields = answer.Split('\t');
            return ((CommandStatus)int.Parse(fields[1]), fields.Length > 2 ? fields[2] : null);
        }

        public Task DisconnectAsync()
        {
            Close();
            return Task.CompletedTask;
        }

        private void Close()
        {
            _reader?.Dispose();
            _writer?.Dispose();
            _tcp?.Dispose();
            _tcp = null;
            Status = ConnectionStatus.Closed;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public static class SMS
    {
        public static SubmitSmBuilder ForSubmit()
        {
            return new SubmitSmBuilder();
        }
    }

    public class SubmitSmBuilder
    {
        private const int Ucs2PartLength = 67;
        private const int DefaultPartLength = 153;
        private string _from;
        private string _to;
        private string _text;
        private DataCodings _coding;
        private SMSCDeliveryReceipt _receipt;

        public SubmitSmBuilder From(string address) { _from = address; return this; }
        public SubmitSmBuilder To(string address) { _to = address; return this; }
        public SubmitSmBuilder Coding(DataCodings coding) { _coding = coding; return this; }
        public SubmitSmBuilder DeliveryReceipt(SMSCDeliveryReceipt receipt) { _receipt = receipt; return this; }
        public SubmitSmBuilder Text(string text) { _text = text; return this; }

        // Splits the text into the parts a long message needs.
        public IList<SubmitSm> Create(SmppClient client)
        {
            var size = _coding == DataCodings.UCS2 ? Ucs2PartLength : DefaultPartLength;
            var text = _text ?? "";
            var count = Math.Max(1, (text.Length + size - 1) / size);
            return Enumerable.Range(0, count).Select(i => new SubmitSm
            {
                SourceAddress = _from,
                DestinationAddress = _to,
                DataCoding = _coding,
                DeliveryReceipt = _receipt,
                Text = text.Substring(i * size, Math.Min(size, text.Length - i * size))
            }).ToList();
        }
    }
}
