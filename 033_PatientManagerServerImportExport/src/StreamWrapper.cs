using System;
using System.IO;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// A buffer for one archive section, in memory or, for records too large for memory, in a
    /// temporary file that is deleted on Dispose.
    /// </summary>
    public class StreamWrapper : IDisposable
    {
        public enum Type
        {
            MemoryStream,
            FileStream
        }

        public Stream Stream { get; private set; }

        internal StreamWrapper(Type type, byte[] data)
        {
            if (type == Type.FileStream)
            {
                Stream = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
            }
            else
            {
                Stream = new MemoryStream();
            }
            if (data != null)
            {
                Stream.Write(data, 0, data.Length);
                Stream.Position = 0;
            }
        }

        /// <summary>
        /// The whole content, from the start whatever the position; the buffer is released.
        /// </summary>
        public byte[] ToArrayAndDispose()
        {
            try
            {
                MemoryStream ms = Stream as MemoryStream;
                if (ms != null)
                    return ms.ToArray();
                byte[] data = new byte[Stream.Length];
                Stream.Position = 0;
                int read = 0;
                while (read < data.Length)
                {
                    read += Stream.Read(data, read, data.Length - read);
                }
                return data;
            }
            finally
            {
                Dispose();
            }
        }

        public void Dispose()
        {
            if (Stream != null)
            {
                Stream.Dispose();
                Stream = null;
            }
        }
    }

    /// <summary>
    /// Makes the buffers of one kind.
    /// </summary>
    public class StreamWrapperFactory
    {
        private readonly StreamWrapper.Type _type;

        public StreamWrapperFactory(StreamWrapper.Type type)
        {
            _type = type;
        }

        /// <summary>
        /// An empty buffer for null, else one holding data, positioned at its start.
        /// </summary>
        public StreamWrapper CreateStreamWrapper(byte[] data)
        {
            return new StreamWrapper(_type, data);
        }
    }
}
