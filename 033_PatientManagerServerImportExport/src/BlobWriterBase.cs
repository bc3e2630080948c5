using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Layout of one blob of an .nhax archive: type (int), compressed flag (byte), salt
    /// (16 bytes), length of the payload (long), payload. The payload is the data, deflated when
    /// the flag is set, encrypted with AES under a key derived from the archive password and the
    /// blob's salt.
    /// </summary>
    internal static class BlobFormat
    {
        public const int SaltLength = 16;
        private const int Iterations = 1000;

        public static SymmetricAlgorithm CreateCipher(string password, byte[] salt)
        {
            using (Rfc2898DeriveBytes keys = new Rfc2898DeriveBytes(password, salt, Iterations))
            {
                Aes aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = keys.GetBytes(32);
                aes.IV = keys.GetBytes(16);
                return aes;
            }
        }
    }

    /// <summary>
    /// Writes the blobs of an archive file one after the other, or at a position set before.
    /// </summary>
    internal class BlobWriterBase : IDisposable
    {
        private FileStream _file;

        public BlobWriterBase(string filename)
        {
            _file = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite);
        }

        public long Position
        {
            get { return _file.Position; }
            set { _file.Position = value; }
        }

        public void WriteBlob(byte[] data, int blobType, bool compress, string password, StreamWrapperFactory factory)
        {
            using (MemoryStream ms = new MemoryStream(data, false))
            {
                WriteBlob(ms, blobType, compress, password);
            }
        }

        /// <summary>
        /// Writes the whole content of the wrapper, from its start.
        /// </summary>
        public void WriteBlob(StreamWrapper data, int blobType, bool compress, string password, StreamWrapperFactory factory)
        {
            data.Stream.Position = 0;
            WriteBlob(data.Stream, blobType, compress, password);
        }

        private void WriteBlob(Stream data, int blobType, bool compress, string password)
        {
            byte[] salt = new byte[BlobFormat.SaltLength];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(salt);
            }
            BinaryWriter header = new BinaryWriter(_file);
            header.Write(blobType);
            header.Write(compress);
            header.Write(salt);
            long lengthPosition = _file.Position;
            header.Write(0L);
            header.Flush();

            long start = _file.Position;
            using (SymmetricAlgorithm cipher = BlobFormat.CreateCipher(password, salt))
            using (CryptoStream crypto = new CryptoStream(_file, cipher.CreateEncryptor(), CryptoStreamMode.Write, true))
            {
                if (compress)
                {
                    using (DeflateStream deflate = new DeflateStream(crypto, CompressionMode.Compress, true))
                    {
                        data.CopyTo(deflate);
                    }
                }
                else
                {
                    data.CopyTo(crypto);
                }
                crypto.FlushFinalBlock();
            }
            long end = _file.Position;
            _file.Position = lengthPosition;
            header.Write(end - start);
            header.Flush();
            _file.Position = end;
        }

        public void Close()
        {
            if (_file != null)
            {
                _file.Close();
            }
        }

        public void Dispose()
        {
            if (_file != null)
            {
                _file.Dispose();
                _file = null;
            }
        }
    }

    /// <summary>
    /// Reads the blobs BlobWriterBase wrote.
    /// </summary>
    internal class BlobReaderBase : IDisposable
    {
        private FileStream _file;

        public BlobReaderBase(string filename)
        {
            _file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// The data of the blob at offset, decrypted with the password, in a buffer the factory
        /// makes (memory when none is given), positioned at its start. A wrong password throws
        /// CryptographicException.
        /// </summary>
        public StreamWrapper ReadBlob(long offset, string password, StreamWrapperFactory factory = null)
        {
            _file.Position = offset;
            BinaryReader header = new BinaryReader(_file);
            header.ReadInt32(); // blob type
            bool compressed = header.ReadBoolean();
            byte[] salt = header.ReadBytes(BlobFormat.SaltLength);
            long length = header.ReadInt64();
            byte[] payload = header.ReadBytes(checked((int)length));

            StreamWrapper result = (factory ?? new StreamWrapperFactory(StreamWrapper.Type.MemoryStream)).CreateStreamWrapper(null);
            try
            {
                using (SymmetricAlgorithm cipher = BlobFormat.CreateCipher(password, salt))
                using (CryptoStream crypto = new CryptoStream(new MemoryStream(payload, false), cipher.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    if (compressed)
                    {
                        using (DeflateStream deflate = new DeflateStream(crypto, CompressionMode.Decompress, true))
                        {
                            deflate.CopyTo(result.Stream);
                        }
                    }
                    else
                    {
                        crypto.CopyTo(result.Stream);
                    }
                }
                result.Stream.Position = 0;
                return result;
            }
            catch
            {
                result.Dispose();
                throw;
            }
        }

        public void Close()
        {
            if (_file != null)
            {
                _file.Close();
            }
        }

        public void Dispose()
        {
            if (_file != null)
            {
                _file.Dispose();
                _file = null;
            }
        }
    }
}
