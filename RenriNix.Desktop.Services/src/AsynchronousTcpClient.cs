/*
 * Keeps a TCP connection to a control board alive and turns its text replies into SensorData
 * events. A 500 ms timer checks the socket on each tick, reconnects through StartClient when the
 * socket is missing or dropped, and publishes the connection state. SendRequest writes one framed
 * command and then starts one receive. ReceiveCallback gathers chunks until a text running from
 * '#' to '$' appears, parses it with ParseSensorData and publishes the result on the event
 * aggregator. The timer callback and the socket callbacks run on thread-pool threads and share the
 * client field.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;
using System;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;



namespace RenriNix.Desktop.Services
{
    internal static class SocketExtensions
    {
        /// <summary>
        /// Socket.Connected only reflects the last operation, so this polls for one microsecond
        /// instead. A socket that reports readable yet has no bytes available has been closed by
        /// the peer and counts as disconnected. A SocketException also counts as disconnected.
        /// </summary>
        public static bool IsConnected(this Socket socket)
        {
            try
            {
                return !(socket.Poll(1, SelectMode.SelectRead) && socket.Available == 0);
            }
            catch (SocketException) { return false; }
        }
    }
    /// <summary>
    /// Per-receive state handed through BeginReceive: the socket, a 256-byte read buffer reused for
    /// every chunk, and the text collected across chunks until a full frame is found.
    /// </summary>
    public class StateObject
    {
        public Socket workSocket = null;
        public const int BufferSize = 256;
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder Response = new StringBuilder();
    }
    public class AsynchronousTcpClient
    {
        
        private readonly IEventAggregator _eventAggregator;
        private readonly CommonSettings _commonSettings;
        private Timer _connectionCheckTimer;

        /// <summary>
        /// The check timer starts here, so reconnect attempts begin as soon as the object is built,
        /// without a call to Connect.
        /// </summary>
        public AsynchronousTcpClient(IEventAggregator eventAggregator, SettingProvider<CommonSettings> commonSettings)
        {
            _eventAggregator = eventAggregator;
            _commonSettings = commonSettings.Settings;
            _connectionCheckTimer = new Timer(500);
            _connectionCheckTimer.Elapsed += _connectionCheckTimer_Elapsed;
            _connectionCheckTimer.Start();
        }

        /// <summary>
        /// Current socket, replaced by StartClient on every reconnect and read by the timer handler
        /// and SendRequest.
        /// </summary>
        private Socket client;

        private void _connectionCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Reconnects when there is no socket yet or when either Connected or the poll-based
            // IsConnected reports it down; StartClient then runs on this timer thread and blocks
            // until the connect attempt completes.
            if (client == null || (client != null && (!client.Connected || !client.IsConnected())))
            {
                StartClient();
            }
            // The state is published on every tick, not only when it changes, so subscribers hear
            // it twice a second.
            if (client != null)
                _eventAggregator.GetEvent<ControlPanelConnectionChangedEvent>().Publish(client.Connected && client.IsConnected());
            else
                _eventAggregator.GetEvent<ControlPanelConnectionChangedEvent>().Publish(false);
        }

        /// <summary>
        /// Completes the connect started in StartClient. A failure is swallowed and shows up on the
        /// next timer tick as a socket that is not connected, which triggers another StartClient.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                client.EndConnect(ar);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts one read with a fresh StateObject; SendRequest calls this right after each send,
        /// so each request gets its own receive chain.
        /// </summary>
        private void Receive(Socket client)
        {
            try
            {
                StateObject state = new StateObject();
                state.workSocket = client;
                // Begin receiving the data from the remote device.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each chunk is decoded as ASCII and appended, and the regex looks for '#', then any
        /// characters on the same line, then a literal '$'. For example, chunks '#12.5:' and '3.0$'
        /// give no match after the first, so another BeginReceive is chained with the same state.
        /// After the second, '#12.5:3.0$' matches and is published as Slope 12.5 and Meter 3.0.
        /// Once a frame is published no further read is started until the next SendRequest.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the state object and the client socket 
                // from the asynchronous state object.
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // Read data from the remote device.
                int bytesRead = client.EndReceive(ar);

                if (bytesRead > 0)
                {
                    // There might be more data, so store the data received so far.
                    state.Response.Append(System.Text.Encoding.ASCII.GetString(state.buffer, 0, bytesRead));
                    String content = state.Response.ToString();
                                        
                    Regex rx = new Regex(@"#(.*)\$", RegexOptions.CultureInvariant | RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    Match match = rx.Match(content);
                    if (match.Success)
                    {
                        // All the data has arrived.
                        state.Response.Clear();
                        // ParseSensorData returns null for a frame with fewer than two fields, and
                        // that null is published as is. A non-numeric field throws
                        // FormatException, which the catch below writes to the console.
                        _eventAggregator.GetEvent<ControlPanelDataReceivedEvent>().Publish(ParseSensorData(match.Value));
                    }
                    else
                    {
                        // Not all data received. Get more.
                        client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, new AsyncCallback(ReceiveCallback), state);
                    }
                }
                else if (state.Response.Length > 1)
                {
                    // Zero bytes read means the remote side closed. Text already buffered, if
                    // longer than one character, gets one last match attempt, and no new read is
                    // started.
                    string content = state.Response.ToString();

                    Regex rx = new Regex(@"#(.*)\$", RegexOptions.CultureInvariant | RegexOptions.Multiline | RegexOptions.IgnoreCase);
                    Match match = rx.Match(content);
                    if (match.Success)
                    {
                        // All the data has arrived.
                        state.Response.Clear();
                        _eventAggregator.GetEvent<ControlPanelDataReceivedEvent>().Publish(ParseSensorData(match.Value));
                    }
                }


            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Encodes as ASCII, so characters outside ASCII would be sent as '?'. Exceptions from
        /// BeginSend reach the caller, and SendRequest swallows them.
        /// </summary>
        private void Send(Socket client, String data)
        {
            // Convert the string data to byte data using ASCII encoding.
            byte[] byteData = Encoding.ASCII.GetBytes(data);

            // Begin sending the data to the remote device.
            client.BeginSend(byteData, 0, byteData.Length, 0,
                new AsyncCallback(SendCallback), client);
        }

        /// <summary>
        /// Completes the asynchronous send. Any error is swallowed here, and a dropped socket is
        /// noticed by the connection check timer instead.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;
                // Complete sending the data to the remote device.
                int bytesSent = client.EndSend(ar);
            }
            catch (Exception)
            {
            }
        }
        // The address and port of the remote device, from the app config ("ControlBoardAddress", "ControlBoardPort").
        private static readonly IPAddress address = IPAddress.Parse(ConfigurationManager.AppSettings["ControlBoardAddress"] ?? "192.168.1.10");
        /// <summary>
        /// Both values are read once, when the type is first used, and a missing key falls back to
        /// the literal default. A malformed value throws inside the static initializer, which the
        /// runtime reports as TypeInitializationException on every later use of the class.
        /// </summary>
        private static readonly int port = int.Parse(ConfigurationManager.AppSettings["ControlBoardPort"] ?? "51717");
        /// <summary>
        /// Pauses the check timer, closes the previous socket, creates a fresh one and blocks on
        /// the connect's wait handle until the attempt completes. The timer is restarted on both
        /// the success and the failure path.
        /// </summary>
        public void StartClient()
        {
            try
            {
                _connectionCheckTimer.Stop();
                IPEndPoint remoteEP = new IPEndPoint(address, port);
                // The socket of the last failed or dropped connection is released first.
                client?.Close();
                client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                client.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), client).AsyncWaitHandle.WaitOne();
                _connectionCheckTimer.Start();
            }
            catch
            {
                _connectionCheckTimer.Start();
            }
        }

        public void Connect()
        {
            _connectionCheckTimer.Start();
        }

        /// <summary>
        /// Does nothing unless a socket exists and reported connected at its last operation.
        /// </summary>
        public void SendRequest()
        {
            if (client != null && client.Connected)
            {
                // MotorSpeed is multiplied by 255 and divided by 100 before formatting: 100 gives
                // 255, and 0 gives 0.
                var str = String.Format("#05:16=1;17={0};:", _commonSettings.MotorSpeed * 255 / 100);
                // The checksum covers the text from '#' up to and including the final ':' and is
                // appended after it, followed by the '$' terminator. For ASCII text, UTF-8 here
                // and the ASCII used by Send give the same bytes.
                var crc = Crc8.CalcCrc8(Encoding.UTF8.GetBytes(str));
                try
                {
                    Send(client, String.Format("{0}{1}$", str, crc));
                    // The reply read is started only after the send is queued. Both run
                    // asynchronously, so this returns before any data arrives.
                    Receive(client);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Strips every '#' and '$', splits on ':' while dropping empty fields, and reads the first
        /// field as Slope and the second as Meter in invariant culture, so '.' is the decimal
        /// separator. Example: '#1.5:20$' gives Slope 1.5 and Meter 20. Returns null for an empty
        /// string or fewer than two fields, and any extra fields are ignored.
        /// </summary>
        private SensorData ParseSensorData(string response)
        {
            SensorData data = null;
            if (!string.IsNullOrEmpty(response))
            {
                response = response.Replace("$", "").Replace("#", "");
                string[] values = response.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                if(values.Length > 1)
                {
                    data = new SensorData();
                    data.Slope = Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
                    data.Meter = Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                }
            }
            return data;
        }
    }
}
