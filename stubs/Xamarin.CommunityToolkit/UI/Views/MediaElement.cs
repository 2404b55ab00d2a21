// Stand-in for Xamarin.CommunityToolkit (not served here): a media player. No sound on this
// machine; it keeps its state and position, reads a WAV file's length and ends when that time is up.
using System;
using System.IO;
using System.Threading;
using Xamarin.CommunityToolkit.Core;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Unlike the toolkit's player, which takes its state, position and length from the platform's
    /// media player, this one plays nothing: Position is counted on the wall clock from Play, and
    /// the end comes from a timer set to the time left.
    /// </summary>
    public class MediaElement : View
    {
        public static readonly BindableProperty AutoPlayProperty =
            BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(MediaElement), true);

        public static readonly BindableProperty ShowsPlaybackControlsProperty =
            BindableProperty.Create(nameof(ShowsPlaybackControls), typeof(bool), typeof(MediaElement), false);

        public static readonly BindableProperty CurrentStateProperty =
            BindableProperty.Create(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.Closed);

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), null,
                propertyChanged: (bindable, oldValue, newValue) => ((MediaElement)bindable).OnSourceChanged());

        TimeSpan _position;
        DateTime _playStarted;
        Timer _endTimer;

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public bool ShowsPlaybackControls
        {
            get => (bool)GetValue(ShowsPlaybackControlsProperty);
            set => SetValue(ShowsPlaybackControlsProperty, value);
        }

        public MediaElementState CurrentState
        {
            get => (MediaElementState)GetValue(CurrentStateProperty);
            private set => SetValue(CurrentStateProperty, value);
        }

        public MediaSource Source
        {
            get => (MediaSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public TimeSpan? Duration { get; private set; }

        public TimeSpan Position
        {
            get
            {
                if (CurrentState != MediaElementState.Playing)
                    return _position;
                var position = _position + (DateTime.Now - _playStarted);
                return Duration.HasValue && position > Duration.Value ? Duration.Value : position;
            }
        }

        public event EventHandler MediaOpened;

        public event EventHandler MediaEnded;

        public void Play()
        {
            if (Source == null || CurrentState == MediaElementState.Playing)
                return;
            if (Duration.HasValue && _position >= Duration.Value)
                _position = TimeSpan.Zero;
            _playStarted = DateTime.Now;
            CurrentState = MediaElementState.Playing;
            // A source that is not an existing local file leaves Duration null, so remaining is
            // zero and the timer fires at once; the media ends as soon as it starts, where the
            // toolkit would stream a URL and run to its real end.
            var remaining = (Duration ?? TimeSpan.Zero) - _position;
            _endTimer?.Dispose();
            _endTimer = new Timer(_ => Device.BeginInvokeOnMainThread(OnEnded), null,
                remaining < TimeSpan.Zero ? TimeSpan.Zero : remaining, Timeout.InfiniteTimeSpan);
        }

        public void Pause()
        {
            if (CurrentState != MediaElementState.Playing)
                return;
            _position = Position;
            _endTimer?.Dispose();
            CurrentState = MediaElementState.Paused;
        }

        public void Stop()
        {
            _endTimer?.Dispose();
            _position = TimeSpan.Zero;
            CurrentState = Source == null ? MediaElementState.Closed : MediaElementState.Stopped;
        }

        void OnEnded()
        {
            if (CurrentState != MediaElementState.Playing)
                return;
            _position = Duration ?? TimeSpan.Zero;
            CurrentState = MediaElementState.Stopped;
            MediaEnded?.Invoke(this, EventArgs.Empty);
        }

        void OnSourceChanged()
        {
            _endTimer?.Dispose();
            _position = TimeSpan.Zero;
            Duration = null;
            var path = Source?.LocalPath;
            if (Source == null)
            {
                CurrentState = MediaElementState.Closed;
                return;
            }
            Duration = path != null && File.Exists(path) ? WavLength(path) : (TimeSpan?)null;
            CurrentState = MediaElementState.Stopped;
            MediaOpened?.Invoke(this, EventArgs.Empty);
            if (AutoPlay)
                Play();
        }

        /// <summary>
        /// The toolkit asks the platform for the length of any format; here only a WAV header is
        /// read, taking the byte rate at offset 28 and counting every byte after the first 44 as
        /// sound, so 176,444 bytes at 176,400 bytes a second give 1 s.
        /// </summary>
        static TimeSpan? WavLength(string path)
        {
            try
            {
                using (var reader = new BinaryReader(File.OpenRead(path)))
                {
                    reader.BaseStream.Seek(28, SeekOrigin.Begin);
                    int byteRate = reader.ReadInt32();
                    if (byteRate <= 0)
                        return null;
                    return TimeSpan.FromSeconds((double)(reader.BaseStream.Length - 44) / byteRate);
                }
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
