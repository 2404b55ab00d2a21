/*
 * A Xamarin.Forms view that records microphone audio through AudioRecorderService and plays the
 * result back through PlaybackMediaElement. The record button starts or stops the service, and the
 * file path it reports lands in the two-way bound WavFilePath. Each change to WavFilePath shows
 * the media element and then loads the path as its source, first downloading it to a local folder
 * when it starts with "http". Two timers keep RecordingTime and PlaybackPositionSeconds current.
 * CanRecord goes false while playback runs, and CanPlay goes false while a recording is in
 * progress.
 */
using Plugin.AudioRecorder;
using SafetyIncidents.Services;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioRecorder : ContentView
    {
        public AudioRecorder()
        {
            // Silence and timeout stopping are turned off, so this code ends a recording itself,
            // through SetRecordingStateToStopped.
            _RecorderService = new AudioRecorderService
            {
                StopRecordingOnSilence = false,
                StopRecordingAfterTimeout = false,
                SilenceThreshold = 0
            };

            // This platform audio service is prepared before each recording and each playback
            // start.
            _AudioManager = DependencyService.Get<IAudioManager>();

            _RecorderService.AudioInputReceived += RecorderService_AudioInputReceived;

            // The one-second tick only refreshes RecordingTime. System.Timers events run off the
            // main thread.
            _RecordTimer = new System.Timers.Timer(1000);
            _RecordTimer.Enabled = false;
            _RecordTimer.Elapsed += RecordTimer_Elapsed;

            CanRecord = true;
            // This runs before InitializeComponent and before any binding is applied, so it sees
            // the property's default. CanPlay is corrected later by SetMediaSourceAndCanPlayFlag.
            CanPlay = !string.IsNullOrEmpty(WavFilePath);

            // This 400 ms tick copies the media position into PlaybackPositionSeconds while
            // playback runs.
            _PlaybackTimer = new System.Timers.Timer(400);
            _PlaybackTimer.Enabled = false;
            _PlaybackTimer.Elapsed += PlaybackTimer_Elapsed;
            // Starting at 1 matches the fallback used when a loaded file reports no positive
            // duration.
            PlaybackDurationSeconds = 1;

            // This is used only to find the folder that downloaded recordings go into.
            _Variables = Splat.Locator.Current.GetService<IVariables>();

            InitializeComponent();
        }

        private void RecorderService_AudioInputReceived(object sender, string audioFile)
        {
            // Setting WavFilePath fires OnWavFilePathChanged, which touches the media element, so
            // the change is moved to the main thread.
            Device.BeginInvokeOnMainThread(() => 
            {
                WavFilePath = audioFile;
			});
        }

        private async void RecordButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Storage-write and microphone permission must both be granted. Otherwise the
                // click does nothing.
                if (!await CheckPermissions())
                    return;

                if (!_RecorderService.IsRecording)
                {
                    bool yes = true;
                    // Confirmation is asked only when a recording already exists and a callback is
                    // set. Without a callback, a new recording replaces the old one silently.
                    if (!string.IsNullOrWhiteSpace(WavFilePath) && ConfirmRerecordFunc != null)
                        yes = await ConfirmRerecordFunc();

                    if (yes)
                        await SetRecordingStateToRecording();
                }
                else
                {
                    await SetRecordingStateToStopped();
                }
            }
            catch (Exception ex)
            {
                // Any failure in permissions, confirmation, or start/stop is swallowed, and the
                // recorder is stopped.
                await SetRecordingStateToStopped();
            }
            // IsRecording is computed from the service and has no setter, so its change is raised
            // by hand after every click.
            OnPropertyChanged(nameof(IsRecording));
        }

        private void PlayButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // From Stopped or Paused, the click plays. Any other state, such as Playing or
                // Buffering, pauses.
                if (PlaybackMediaElement.CurrentState == MediaElementState.Stopped || 
                    PlaybackMediaElement.CurrentState == MediaElementState.Paused)
                {
                    SetPlaybackStateToPlaying();
                }
                else
                {
                    SetPlaybackStateToPaused();
                }
            }
            catch
            {
                SetPlaybackStateToStopped();
            }
        }

        private void StopButton_Clicked(object sender, EventArgs e)
        {
            SetPlaybackStateToStopped();
        }

        private async Task OnWavFilePathChanged()
        {
            // The element is made visible before the source is set.
            // PlaybackMediaElement_MediaOpened hides it again once the media loads, and the empty
            // or failed-download branches hide it directly.
            await SetPlaybackMediaElementToVisible();
            await SetPlaybackMediaSourceFromWavFilePath();
        }

        private void RecordTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The value is wall-clock time since recording began. For example, a tick 3.2 s after
            // the start gives 00:00:03.2. It is raised from the timer thread.
            RecordingTime = DateTime.Now - _RecordingStartTime;
        }

        private void PlaybackTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // This reads the media element from the timer thread, not the main thread.
            PlaybackPositionSeconds = PlaybackMediaElement.Position.TotalSeconds;
        }

        private async void PlaybackMediaElement_MediaOpened(object sender, EventArgs e)
        {
            await SetPlaybackMediaElementToInvisible();
            SetPlaybackDurationSecondsToLengthOfLoadedFile();
        }

        private void PlaybackMediaElement_MediaEnded(object sender, EventArgs e)
        {
            SetPlaybackStateToStopped();
        }

        private void SetPlaybackStateToStopped()
        {
            // A full stop rewinds the shown position to 0 and re-enables recording. Pause does
            // neither.
            PlaybackMediaElement.Stop();
            _PlaybackTimer.Stop();
            _PlaybackTimer.Enabled = false;
            PlaybackPositionSeconds = 0;
            IsPlaying = false;
            CanRecord = true;
        }

        private void SetPlaybackStateToPaused()
        {
            // IsPlaying stays true and CanRecord stays false while paused. The position freezes
            // because the timer stops. Pressing play again goes through SetPlaybackStateToPlaying.
            _PlaybackTimer.Stop();
            PlaybackMediaElement.Pause();
        }

        private void SetPlaybackStateToPlaying()
        {
            _AudioManager.PrepareForPlayback();
            IsPlaying = true;
            _PlaybackTimer.Enabled = true;
            _PlaybackTimer.Start();
            PlaybackMediaElement.Play();
            // This blocks recording until playback stops or the media ends.
            CanRecord = false;
        }

        private Task SetRecordingStateToStopped()
        {
            return Device.InvokeOnMainThreadAsync(async () => 
            {
                await _RecorderService.StopRecording(true);
                _RecordTimer.Stop();
                _RecordTimer.Enabled = false;
                // WavFilePath can still be null here until AudioInputReceived delivers the file.
                // The later path change sets CanPlay again through SetMediaSourceAndCanPlayFlag.
                CanPlay = !string.IsNullOrWhiteSpace(WavFilePath);
            });
        }

        private Task SetRecordingStateToRecording()
        {
            return Device.InvokeOnMainThreadAsync(async () => 
            {
                _AudioManager.PrepareForRecording();
                // The start time is captured before the first timer tick, so RecordingTime counts
                // from this moment.
                _RecordingStartTime = DateTime.Now;
                _RecordTimer.Enabled = true;
                _RecordTimer.Start();
                // Clearing the path fires OnWavFilePathChanged with null, which empties the media
                // source and hides the element before the new recording starts.
                WavFilePath = null;
                CanPlay = false;
                await _RecorderService.StartRecording();
            });
        }

        private Task SetPlaybackMediaElementToVisible()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                PlaybackMediaElement.IsVisible = true;
                PlaybackMediaElement.VerticalOptions = LayoutOptions.FillAndExpand;
            });
        }

        private Task SetPlaybackMediaElementToInvisible()
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                PlaybackMediaElement.IsVisible = false;
            });
        }

        private void SetPlaybackDurationSecondsToLengthOfLoadedFile()
        {
            // A missing, zero, or negative duration falls back to 1. For example, a 4.5 s file
            // gives 4.5, and no duration gives 1.
            if (PlaybackMediaElement.Duration.HasValue)
            {
                if (PlaybackMediaElement.Duration.Value.TotalSeconds > 0)
                {
                    PlaybackDurationSeconds = PlaybackMediaElement.Duration.Value.TotalSeconds;
                }
                else
                {
                    PlaybackDurationSeconds = 1;
                }
            }
            else
            {
                PlaybackDurationSeconds = 1;
            }
        }

        private async Task<bool> CheckPermissions()
        {
            // The requests run one after the other, and the microphone is asked for even if
            // storage was denied.
            PermissionStatus storageResult = await Permissions.RequestAsync<Permissions.StorageWrite>();
            PermissionStatus microphoneResult = await Permissions.RequestAsync<Permissions.Microphone>();

            return storageResult == PermissionStatus.Granted && microphoneResult == PermissionStatus.Granted;
        }

        private async Task SetPlaybackMediaSourceFromWavFilePath()
        {
            if (string.IsNullOrWhiteSpace(WavFilePath))
            {
                await SetMediaSourceAndCanPlayFlag(null, false);
                await SetPlaybackMediaElementToInvisible();
            }
            else
            {
                // Any path beginning with "http", including https, counts as remote.
                if (WavFilePath.StartsWith("http"))
                {
                    // The local name is the text after the last '/'. For example,
                    // ".../files/a1.wav" becomes "a1.wav" in the variables folder. Any query
                    // string stays part of that name.
                    var splitFileName = WavFilePath.Split('/');
                    var fileName = splitFileName[splitFileName.Length - 1];
                    var downloadedFilePath = Path.Combine(_Variables.GetFolderPath(), fileName);

                    // An existing local file is reused as a cache, and a download happens only
                    // when it is missing.
                    if (!File.Exists(downloadedFilePath) &&
						!await DownloadFileForPlayback(WavFilePath, downloadedFilePath))
					{
						// A failed download can leave a partial file. Deleting it stops a later
						// call from treating it as a cached copy.
						if (File.Exists(downloadedFilePath))
							File.Delete(downloadedFilePath);
						await SetMediaSourceAndCanPlayFlag(null, false);
						await SetPlaybackMediaElementToInvisible();
						return;
					}

					// The local file path, not the original URL, becomes the media source.
					await SetMediaSourceAndCanPlayFlag(Xamarin.CommunityToolkit.Core.MediaSource.FromUri(new Uri(downloadedFilePath)), true);
				}
                else
                {
                    await SetMediaSourceAndCanPlayFlag(Xamarin.CommunityToolkit.Core.MediaSource.FromFile(WavFilePath), true);
                }
            }
        }

        private Task SetMediaSourceAndCanPlayFlag(Xamarin.CommunityToolkit.Core.MediaSource source, bool canPlay)
        {
            // The source and CanPlay are set together on the main thread, so the play button never
            // points at a stale source.
            return Device.InvokeOnMainThreadAsync(() =>
            {
                PlaybackMediaElement.Source = source;
                CanPlay = canPlay;
            });
        }

        /// <summary>
        /// This returns true when the whole body was written and false on any exception. The client
        /// is disposed on both paths.
        /// </summary>
        private async Task<bool> DownloadFileForPlayback(string fileUrl, string downloadedFilePath)
        {
            var client = new HttpClient();
            try
            {
                var stream = await client.GetStreamAsync(fileUrl);
                using (var fs = File.Create(downloadedFilePath))
                    await stream.CopyToAsync(fs);

                client.Dispose();

                return true;
            }
            catch(Exception ex)
            {
                client.Dispose();
                return false;
            }
        }

        /// <summary>
        /// This is TwoWay so a recorded path flows back to the binding source. Every change,
        /// including the null set at recording start, reloads the media source.
        /// </summary>
        public static readonly BindableProperty WavFilePathProperty =
            BindableProperty.Create(nameof(WavFilePath),
                typeof(string),
                typeof(AudioRecorder),
                default(string),
                BindingMode.TwoWay,
                propertyChanged: async (bindable, oldValue, newValue) => await ((Controls.AudioRecorder)bindable).OnWavFilePathChanged());

        public string WavFilePath
        {
            get => (string)GetValue(WavFilePathProperty);
            set => SetValue(WavFilePathProperty, value);
        }

        /// <summary>
        /// This is an optional async confirmation. A false result cancels the new recording and
        /// keeps the existing file.
        /// </summary>
        public static readonly BindableProperty ConfirmRerecordFuncProperty =
            BindableProperty.Create(nameof(ConfirmRerecordFunc),
                typeof(Func<Task<bool>>),
                typeof(AudioRecorder),
                default(Func<Task<bool>>));

        public Func<Task<bool>> ConfirmRerecordFunc
        {
            get => (Func<Task<bool>>)GetValue(ConfirmRerecordFuncProperty);
            set => SetValue(ConfirmRerecordFuncProperty, value);
        }

        /// <summary>
        /// This is false when the service is absent, through the null-conditional.
        /// </summary>
        public bool IsRecording => _RecorderService?.IsRecording == true;

        readonly AudioRecorderService _RecorderService;
        readonly IAudioManager _AudioManager;
        readonly System.Timers.Timer _RecordTimer;
        readonly System.Timers.Timer _PlaybackTimer;
        DateTime _RecordingStartTime;
        readonly IVariables _Variables;

        TimeSpan _RecordingTime;
        public TimeSpan RecordingTime
        {
            get => _RecordingTime;
            private set
            {
                // Like the properties below, the change is raised only when the value actually
                // differs.
                if (value != _RecordingTime)
                {
                    _RecordingTime = value;
                    OnPropertyChanged();
                }
            }
        }

        bool _IsPlaying;
        public bool IsPlaying
        {
            get => _IsPlaying;
            private set
            {
                if (value != _IsPlaying)
                {
                    _IsPlaying = value;
                    OnPropertyChanged();
                }
            }
        }

        double _PlaybackDurationSeconds;
        public double PlaybackDurationSeconds
        {
            get => _PlaybackDurationSeconds;
            // Unlike the other state properties, this setter is public, so a binding can overwrite
            // the duration.
            set
            {
                if (value != _PlaybackDurationSeconds)
                {
                    _PlaybackDurationSeconds = value;
                    OnPropertyChanged();
                }
            }
        }

        double _PlaybackPositionSeconds;
        public double PlaybackPositionSeconds
        {
            get => _PlaybackPositionSeconds;
            // This is written by the playback timer and reset to 0 by SetPlaybackStateToStopped.
            set
            {
                if (value != _PlaybackPositionSeconds)
                {
                    _PlaybackPositionSeconds = value;
                    OnPropertyChanged();
                }
            }
        }

        bool _CanRecord;
        public bool CanRecord
        {
            get => _CanRecord;
            private set
            {
                if (value != _CanRecord)
                {
                    _CanRecord = value;
                    OnPropertyChanged();
                }
            }
        }

        bool _CanPlay;
        public bool CanPlay
        {
            get => _CanPlay;
            private set
            {
                if (value != _CanPlay)
                {
                    _CanPlay = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
