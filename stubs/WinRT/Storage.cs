// Stand-in for the WinRT namespaces Windows.Storage, Windows.Storage.Streams and
// Windows.Storage.FileProperties (not available under Mono): files, folders, buffers and music
// properties as the program uses them, handing on to System.IO. "ms-appx:///" names the folder
// the program runs from.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Windows.Storage.FileProperties;

namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        ReplaceExisting = 1
    }

    public sealed class StorageFile
    {
        internal string Path { get; }

        public StorageItemContentProperties Properties { get; }

        internal StorageFile(string path)
        {
            Path = path;
            Properties = new StorageItemContentProperties(path);
        }

        public static Task<StorageFile> GetFileFromPathAsync(string path)
        {
            return Task.Run(() =>
            {
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("File not found", path);
                }
                return new StorageFile(System.IO.Path.GetFullPath(path));
            });
        }

        public static Task<StorageFile> GetFileFromApplicationUriAsync(Uri uri)
        {
            if (uri.Scheme != "ms-appx")
            {
                throw new ArgumentException("Only ms-appx:/// URIs are supported", nameof(uri));
            }
            string relative = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            return GetFileFromPathAsync(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative));
        }
    }

    public sealed class StorageFolder
    {
        private readonly string path;

        private StorageFolder(string path)
        {
            this.path = path;
        }

        public static Task<StorageFolder> GetFolderFromPathAsync(string path)
        {
            return Task.Run(() =>
            {
                if (!Directory.Exists(path))
                {
                    throw new FileNotFoundException("Folder not found", path);
                }
                return new StorageFolder(path);
            });
        }

        public Task<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            return Task.Run(() =>
            {
                // ReplaceExisting: an existing file is emptied, a missing one created.
                string file = System.IO.Path.Combine(path, desiredName);
                File.Create(file).Dispose();
                return new StorageFile(file);
            });
        }
    }

    public static class FileIO
    {
        public static Task<string> ReadTextAsync(StorageFile file)
        {
            return Task.Run(() => File.ReadAllText(file.Path, Encoding.UTF8));
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal sealed class ByteBuffer : IBuffer
    {
        internal readonly byte[] Data;

        internal ByteBuffer(byte[] data)
        {
            Data = data;
        }

        public uint Length
        {
            get { return (uint)Data.Length; }
        }
    }

    public sealed class DataReader : IDisposable
    {
        private readonly byte[] data;
        private int position;

        private DataReader(byte[] data)
        {
            this.data = data;
        }

        public static DataReader FromBuffer(IBuffer buffer)
        {
            return new DataReader(((ByteBuffer)buffer).Data);
        }

        /// <summary>
        /// Fills value with the next value.Length bytes; throws when fewer are left.
        /// </summary>
        public void ReadBytes(byte[] value)
        {
            if (data.Length - position < value.Length)
            {
                throw new EndOfStreamException("Not enough data in the buffer");
            }
            Array.Copy(data, position, value, 0, value.Length);
            position += value.Length;
        }

        public void Dispose()
        {
        }
    }
}

namespace Windows.Storage.FileProperties
{
    public sealed class StorageItemContentProperties
    {
        private readonly string path;

        internal StorageItemContentProperties(string path)
        {
            this.path = path;
        }

        public Task<MusicProperties> GetMusicPropertiesAsync()
        {
            return Task.Run(() => new MusicProperties(WavDuration(path)));
        }

        /// <summary>
        /// Duration of a RIFF/WAVE file: size of its data chunk over the byte rate of its fmt
        /// chunk. Zero for a file that is not WAVE or lacks either chunk.
        /// </summary>
        internal static TimeSpan WavDuration(string path)
        {
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                Stream s = reader.BaseStream;
                if (s.Length < 12 || Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                {
                    return TimeSpan.Zero;
                }
                reader.ReadUInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                {
                    return TimeSpan.Zero;
                }
                uint byteRate = 0;
                while (s.Length - s.Position >= 8)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    uint size = reader.ReadUInt32();
                    long next = s.Position + size + (size & 1);
                    if (id == "fmt " && size >= 12)
                    {
                        reader.ReadBytes(8);
                        byteRate = reader.ReadUInt32();
                    }
                    else if (id == "data")
                    {
                        long dataSize = Math.Min(size, s.Length - s.Position);
                        return byteRate == 0 ? TimeSpan.Zero : TimeSpan.FromMilliseconds(dataSize * 1000.0 / byteRate);
                    }
                    s.Position = next;
                }
                return TimeSpan.Zero;
            }
        }
    }

    public sealed class MusicProperties
    {
        public TimeSpan Duration { get; }

        internal MusicProperties(TimeSpan duration)
        {
            Duration = duration;
        }
    }
}
