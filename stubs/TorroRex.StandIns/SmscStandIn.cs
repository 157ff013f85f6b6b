// Stands in for the operator's SMSC (the SMPP server SmsService sends through): a TCP server on loopback speaking
// the line protocol of the Inetlab.SMPP stand-in. It binds any system id that has a password, keeps every message
// it is sent and answers with the message id it gave it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TorroRex.StandIns
{
    public class SmscMessage
    {
        public string SystemId { get; set; }
        public string MessageId { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Text { get; set; }
    }

    public static class SmscStandIn
    {
        private const int Ok = 0;
        private const int BindFailed = 13;
        private const int SystemError = 8;
        private static int _messageId;

        public static ConcurrentQueue<SmscMessage> Received { get; } = new ConcurrentQueue<SmscMessage>();

        // Listens on 127.0.0.1 (port 0: a free one) and answers the port.
        public static int Start(int port = 0)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static async Task Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                using var reader = new StreamReader(stream, Encoding.UTF8);
                using var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                string systemId = null;
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    var fields = line.Split('\t');
                    if (fields[0] == "BIND")
                    {
                        // Accepts any non-empty system id and password and binds it, where a real
                        // SMSC checks both against its accounts and answers a bind failure for a
                        // wrong pair.
                        var bound = fields.Length == 3 && fields[1].Length > 0 && fields[2].Length > 0;
                        systemId = bound ? fields[1] : null;
                        await writer.WriteLineAsync($"RESP\t{(bound ? Ok : BindFailed)}\t");
                    }
                    else if (fields[0] == "SUBMIT" && systemId != null && fields.Length == 7)
                    {
                        var message = new SmscMessage
                        {
                            SystemId = systemId,
                            MessageId = Interlocked.Increment(ref _messageId).ToString(),
                            From = fields[2],
                            To = fields[3],
                            Text = Encoding.UTF8.GetString(Convert.FromBase64String(fields[6]))
                        };
                        Received.Enqueue(message);
                        await writer.WriteLineAsync($"RESP\t{Ok}\t{message.MessageId}");
                    }
                    else
                    {
                        // A SUBMIT sent before a successful bind also ends here with system error
                        // 8, where SMPP answers an incorrect-bind-status error instead.
                        await writer.WriteLineAsync($"RESP\t{SystemError}\t");
                    }
                }
            }
        }
    }
}
