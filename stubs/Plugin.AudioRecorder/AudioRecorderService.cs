// Stand-in for the Plugin.AudioRecorder package (the phone's microphone, not served here): a plain
// recorder that, when stopped, writes a short silent WAV file and hands back its path.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.AudioRecorder
{
    public class AudioRecorderService
    {
        TaskCompletionSource<string> _recording;
        DateTime _startTime;

        /// <summary>
        /// Never read here: recording ends only on StopRecording, whereas the plugin stops on
        /// silence or timeout when these are set.
        /// </summary>
        public bool StopRecordingOnSilence { get; set; }

        public bool StopRecordingAfterTimeout { get; set; }

        public float SilenceThreshold { get; set; }

        public bool IsRecording { get; private set; }

        public event EventHandler<string> AudioInputReceived;

        public Task<Task<string>> StartRecording()
        {
            _recording = new TaskCompletionSource<string>();
            _startTime = DateTime.Now;
            IsRecording = true;
            return Task.FromResult(_recording.Task);
        }

        public Task StopRecording(bool continueProcessing = true)
        {
            if (!IsRecording)
                return Task.CompletedTask;

            IsRecording = false;
            // Silence, not microphone audio: elapsed whole seconds clamped to 1–10, so 25 s gives
            // 10 s.
            var seconds = Math.Max(1, Math.Min(10, (int)(DateTime.Now - _startTime).TotalSeconds));
            var path = Path.Combine(Path.GetTempPath(), "ARS_recording.wav");
            WriteSilentWav(path, seconds);

            var file = continueProcessing ? path : null;
            _recording.TrySetResult(file);
            if (continueProcessing)
                AudioInputReceived?.Invoke(this, file);
            return Task.CompletedTask;
        }

        static void WriteSilentWav(string path, int seconds)
        {
            const int sampleRate = 16000;
            const short bitsPerSample = 16;
            const short channels = 1;
            int dataLength = sampleRate * channels * bitsPerSample / 8 * seconds;

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(new[] { 'R', 'I', 'F', 'F' });
                writer.Write(36 + dataLength);
                writer.Write(new[] { 'W', 'A', 'V', 'E' });
                writer.Write(new[] { 'f', 'm', 't', ' ' });
                writer.Write(16);
                writer.Write((short)1);
                writer.Write(channels);
                writer.Write(sampleRate);
                writer.Write(sampleRate * channels * bitsPerSample / 8);
                writer.Write((short)(channels * bitsPerSample / 8));
                writer.Write(bitsPerSample);
                writer.Write(new[] { 'd', 'a', 't', 'a' });
                writer.Write(dataLength);
                writer.Write(new byte[dataLength]);
            }
        }
    }
}
