/*
 * Declares separate preparation steps for audio playback and for recording.
 */
namespace SafetyIncidents.Services
{
    public interface IAudioManager
    {
        void PrepareForPlayback();
        void PrepareForRecording();
    }
}
