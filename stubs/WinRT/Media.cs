// Stand-in for the WinRT namespaces Windows.Media.MediaProperties and Windows.Media.Transcoding
// (not available under Mono). A plain stand-in transcoder: it encodes nothing. It accepts a
// RIFF/WAVE source and copies its bytes unchanged into the target file (so the ".m4a" file holds
// the WAV audio as it was, whatever the profile asks), reporting progress 0..100 as it copies.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.MediaProperties;
using Windows.Storage;

namespace Windows.Media.MediaProperties
{
    public enum AudioEncodingQuality
    {
        Low = 3
    }

    public sealed class AudioEncodingProperties
    {
        public uint ChannelCount { get; set; }
    }

    public sealed class MediaEncodingProfile
    {
        public AudioEncodingProperties Audio { get; set; }

        public static MediaEncodingProfile CreateM4a(AudioEncodingQuality quality)
        {
            return new MediaEncodingProfile { Audio = new AudioEncodingProperties { ChannelCount = 2 } };
        }
    }
}

namespace Windows.Media.Transcoding
{
    public enum TranscodeFailureReason
    {
        None = 0,
        Unknown = 1,
        InvalidProfile = 2,
        CodecNotFound = 3
    }

    public sealed class MediaTranscoder
    {
        public Task<PrepareTranscodeResult> PrepareFileTranscodeAsync(StorageFile source, StorageFile destination, MediaEncodingProfile profile)
        {
            return Task.Run(() =>
            {
                var result = new PrepareTranscodeResult(source.Path, destination.Path);
                if (profile == null || profile.Audio == null)
                {
                    result.FailureReason = TranscodeFailureReason.InvalidProfile;
                }
                else if (!IsWave(source.Path))
                {
                    result.FailureReason = TranscodeFailureReason.Unknown;
                }
                return result;
            });
        }

        private static bool IsWave(string path)
        {
            byte[] head = new byte[12];
            using (FileStream s = File.OpenRead(path))
            {
                if (s.Read(head, 0, 12) < 12)
                {
                    return false;
                }
            }
            return Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE";
        }
    }

    public sealed class PrepareTranscodeResult
    {
        private readonly string source;
        private readonly string destination;

        internal PrepareTranscodeResult(string source, string destination)
        {
            this.source = source;
            this.destination = destination;
        }

        public bool CanTranscode
        {
            get { return FailureReason == TranscodeFailureReason.None; }
        }

        public TranscodeFailureReason FailureReason { get; internal set; }

        public IAsyncActionWithProgress<double> TranscodeAsync()
        {
            return new AsyncActionWithProgress<double>(report =>
            {
                byte[] buffer = new byte[65536];
                using (FileStream input = File.OpenRead(source))
                using (FileStream output = new FileStream(destination, FileMode.Create, FileAccess.Write))
                {
                    long done = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        done += read;
                        report(100.0 * done / input.Length);
                    }
                }
            });
        }
    }
}
