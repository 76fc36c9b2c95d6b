/*
 * Streams the player's live video to a SignalR hub. A start command opens a hub connection and
 * asks the hub to start a stream. Each new player frame is then encoded as a quality-25 JPEG,
 * converted to Base64 and sent through the hub, with sends throttled. Connection setup and frame
 * sending share the connection, hub proxy and timing state, and the frame path guards that state
 * with a single lock. Connection state changes and results are appended to SignalRLog for display.
 */
using Microsoft.AspNet.SignalR.Client;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using RenriNix.Desktop.VideoSource.Views;
using System;
using System.ComponentModel.Composition;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using System.Drawing;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class VideoStreamManagerViewModel : BindableBase, IInteractionRequestAware
    {
        #region Members

        private readonly VideoSourcePlayer _videoSourcePlayer;
        private readonly IEventAggregator _eventAggregator;

        private string _signalRLog;
        /// <summary>
        /// Fallback hub address, used when the StreamServerUrl app setting is absent.
        /// </summary>
        const string ServerURI = "http://stream.example/signalr";

        #endregion
       
        #region Properties

        public ICommand StartVideoStream { get; set; }
        public ICommand StopVideoStream { get; set; }


        public string SignalRLog
        {
            get { return _signalRLog; }
            set { SetProperty(ref _signalRLog, value); }
        }

        public IHubProxy HubProxy { get; set; }
        public HubConnection Connection { get; set; }

        private StreamWriter LogWriter { get; set; }

        /// <summary>
        /// Timing state for throttling: the elapsed time of the last completed send, whether a send
        /// is in flight, and the clock both are measured on.
        /// </summary>
        private long LastFrameWrite { get; set; }
        private bool FramePending { get; set; }
        private Stopwatch FramePostWatcher { get; set; }

        #endregion

        ImageCodecInfo jpgEncoder;
        System.Drawing.Imaging.Encoder myEncoder;
        EncoderParameters myEncoderParameters;

        [ImportingConstructor]
        public VideoStreamManagerViewModel(IEventAggregator eventAggregator
                                         , VideoSourcePlayer videoSourcePlayer)
        {
            _eventAggregator = eventAggregator;
            _videoSourcePlayer = videoSourcePlayer;


            // Quality 25 on the 0 to 100 JPEG scale keeps each frame small before it is
            // Base64-encoded.
            jpgEncoder = GetEncoder(ImageFormat.Jpeg);
            myEncoder = System.Drawing.Imaging.Encoder.Quality;
            myEncoderParameters = new EncoderParameters(1);
            EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, 25L);
            myEncoderParameters.Param[0] = myEncoderParameter;

            _signalRLog = string.Empty;
            StartVideoStream = new DelegateCommand(() =>
            {
                SignalRLog += string.Format("Baslatiliyor....{0}", Environment.NewLine);
                // ConnectAsync is async void and not awaited, so the command returns at once and
                // its results appear only in SignalRLog.
                ConnectAsync();
            });
            StopVideoStream = new DelegateCommand(() =>
            {
                SignalRLog += string.Format("Durduruluyor....{0}", Environment.NewLine);
                // Stop waits up to one second. The connection object is kept, and the next start
                // disposes it.
                if (Connection != null)
                    Connection.Stop(TimeSpan.FromMilliseconds(1000));
            });




            // Never unsubscribed here, so frames arrive even before connecting and are dropped by
            // the checks in the handler.
            _videoSourcePlayer.NewFrame += _videoSourcePlayer_NewFrame;

            FramePostWatcher = new Stopwatch();
            LastFrameWrite = 0;
        }


        private void _videoSourcePlayer_NewFrame(object sender, ref Bitmap image)
        {
            lock (sync)
            {
                // Measured from the last completed send, so at most one frame is posted every 500
                // ms and none while a send is still pending. FramePostWatcher starts only after a
                // successful connect, so this stays 0 and blocks posting until then.
                long localFramePostTimer = FramePostWatcher.ElapsedMilliseconds - LastFrameWrite;

                // For example, if the last send completed at 1,200 ms on the watcher, frames are
                // dropped until the watcher reads at least 1,700 ms.
                if (Connection != null && Connection.State == ConnectionState.Connected && !FramePending && localFramePostTimer >= 500)
                {
                    var jpegStream = new MemoryStream();
                    image.Save(jpegStream, jpgEncoder, myEncoderParameters);
                    // ToArray copies only the written bytes of the JPEG.
                    var base64 = Convert.ToBase64String(jpegStream.ToArray());

                    jpegStream.Dispose();

                    // The send stays pending until the invoke finishes, whether it succeeds or
                    // fails; LastFrameWrite then moves, so a slow server lowers the send rate. The
                    // continuation takes the same lock, so it cannot run before FramePending is set.
                    HubProxy.Invoke("NewFrame", "renrinix", base64).ContinueWith((t) => { lock (sync) { FramePending = false; LastFrameWrite = FramePostWatcher.ElapsedMilliseconds; } });
                    // Set inside the lock right after Invoke starts, so the next frame sees the
                    // send as pending.
                    FramePending = true;
                }
            }
        }

        // Get a Codec image format
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Returns the first codec whose format GUID matches, or null if none does.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }



        /// <summary>
        /// async void: every exception is caught here and written to SignalRLog. Each start
        /// stops and disposes the earlier connection, then creates a new connection and hub proxy.
        /// </summary>
        private async void ConnectAsync()
        {
            if (Connection != null)
            {
                // The handler is detached before the old connection stops, so its final state
                // changes are not logged against the new Connection.
                Connection.StateChanged -= Connection_StateChanged;
                Connection.Stop(TimeSpan.FromMilliseconds(1000));
                Connection.Dispose();
            }
            Connection = new HubConnection(System.Configuration.ConfigurationManager.AppSettings["StreamServerUrl"] ?? ServerURI);
            Connection.StateChanged += Connection_StateChanged;
            HubProxy = Connection.CreateHubProxy("VideoStreamHub");

            try
            {
                await Connection.Start();
                // The hub's reply is deserialized into VideoStreamInfo, and its password and port
                // are logged below.
                var result = await HubProxy.Invoke<VideoStreamInfo>("StartVideoStream", "renrinix", 640, 480, 25);

                // Frame posting starts only after the stream is created. On a reconnect, Start on
                // a running stopwatch has no effect, so elapsed time and LastFrameWrite stay
                // comparable.
                FramePostWatcher.Start();

                // Argument {0} is the newline, so it is placed last in the output even though it
                // is passed first.
                SignalRLog += string.Format("CreateLiveVideoStream: {1} - {2}{0}", Environment.NewLine, result.Password, result.Port);
            }
            catch (Exception ex)
            {
                SignalRLog += string.Format("Unable to connect to server: Start server before connecting clients.{0}{1}", ex.Message, Environment.NewLine);
            }
        }

        void Connection_StateChanged(StateChange stateChange)
        {
            // Logs the current Connection's state rather than the values carried in stateChange.
            SignalRLog += string.Format("State:{0}{1}", Connection.State, Environment.NewLine);
        }

        #region IInteractionRequestAware Members

        private Action _finishInteraction;
        public Action FinishInteraction
        {
            get { return _finishInteraction; }
            set { SetProperty(ref _finishInteraction, value); }
        }

        private INotification _notification;
        public INotification Notification
        {
            get { return _notification; }
            set { _notification = value; }
        }

        #endregion

        /// <summary>
        /// Initialized as a field so it exists before the constructor subscribes the frame handler
        /// and before any continuation locks on it.
        /// </summary>
        private object sync = new object();
    }

    /// <summary>
    /// Shape of the StartVideoStream hub reply; only Password and Port are read here.
    /// </summary>
    public class VideoStreamInfo
    {
        public string Id { get; set; }
        public int Port { get; set; }
        public string Password { get; set; }
        public bool IsLive { get; set; }
    }
}
