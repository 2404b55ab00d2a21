// Stand-in for the phone head's audio session (the Incidents module's IAudioManager): this machine has
// no audio route to switch between playback and recording, so both calls leave it as it is.
using SafetyIncidents.Services;

[assembly: Xamarin.Forms.Dependency(typeof(PhoneHost.Incidents.AudioManager))]

namespace PhoneHost.Incidents
{
    public class AudioManager : IAudioManager
    {
        public void PrepareForPlayback() { }
        public void PrepareForRecording() { }
    }
}
