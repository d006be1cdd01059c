/*
 * Opens resource files as plain file streams or through AES decryption and encryption. The static
 * constructor picks the default mode: plain when the RawResource setting is "1" or the OS is not
 * Windows, and UpdateRawResource can change it later. Verify loads the key and IV from the key
 * file once, under a lock, the first time a crypted stream is needed. Each returned
 * AlsarenCryptoStream owns its provider and transform and releases them on disposal, so callers
 * dispose only the returned stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Alsaren.Infrastructure;

namespace Alsaren.Models.Base.ParamMetas
{
    public class ResourceStream
    {
        #region secret key & seeds

        private static byte[] _key;
        private static byte[] _seeds;
        private static readonly object _mutex;

        private static bool _rawResource;
        private static readonly string resourceKeyFile;
        private const string DefaultResourceKey = "../etc/resource.sn";

        static ResourceStream()
        {
            _mutex = new object();

            _rawResource = (ServiceManager.AppSettings("RawResource", "0")) == "1";

            if (!ServiceManager.Os.IsWin())
                _rawResource = true;

            // let user replace with new sn, protected in read mode
            var conf = ServiceManager.AppSettings("resourceKeyFile", DefaultResourceKey);
            // Path.Combine returns the setting unchanged when it is rooted; otherwise the setting
            // is taken relative to the root path.
            resourceKeyFile = Path.Combine(ServiceManager.RootPath, conf);
        }

        private static void Verify()
        {
            lock (_mutex)
            {
                // Only the first successful call reads the file. A failure leaves _key null, so
                // the next call retries.
                if (_key != null)
                    return;

                byte[] security = null;
                try
                {
                    // read key & seeds
                    using (BinaryReader reader = new BinaryReader(new AlsarenFileStream(resourceKeyFile, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.None)))
                        security = reader.ReadBytes(1024);
                }
                catch
                {
                    // Read and Write also catch this SecurityException and rethrow it as an
                    // IOException.
                    throw new System.Security.SecurityException("Invalid resource password or password missed, system can not continue");
                }

                _key = new byte[32];
                _seeds = new byte[16];
                // The key is 32 bytes from offset 100 and the IV is 16 bytes from offset 500; a
                // 32-byte key selects AES-256.
                Array.Copy(security, 100, _key, 0, 32);
                Array.Copy(security, 500, _seeds, 0, 16);
            }
        }
        #endregion

        public static Stream Read(string fileFullName)
        {
            return Read(fileFullName, !_rawResource);
        }

        public static Stream Read(string fileFullName, bool cryptedVersion)
        {
            if (!AlsarenFile.Exists(fileFullName))
            {
                // A missing file yields an empty stream, not an error, so callers read zero bytes.
                return new MemoryStream();
            }

            Stream      orgStream = null;
            IDisposable cryptor = null;
            AesCryptoServiceProvider provider = null;

            try
            {
                orgStream = new AlsarenFileStream(fileFullName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.None);
                if (! cryptedVersion)
                    return orgStream;

                Verify();

                provider = new AesCryptoServiceProvider();

                cryptor = provider.CreateDecryptor(_key, _seeds);

                return new AlsarenCryptoStream(orgStream, provider, (ICryptoTransform)cryptor, CryptoStreamMode.Read);
            }
            catch (Exception ex)
            {
                // Resources are released in reverse order of creation. Every failure surfaces as
                // an IOException carrying only the file name and the original message.
                if (cryptor != null)
                    cryptor.Dispose();

                if(provider != null)
                    provider.Dispose();

                if (orgStream != null)
                    orgStream.Dispose();

                throw new IOException(string.Format("Failed to read file {0}. ex:{1}", fileFullName, ex.Message));
            }
        }

        /// <summary>
        /// write with default resource strem sn, not recommeded for non-input usage
        /// </summary>
        public static Stream Write(string fileFullName, out Stream innerStream)
        {
            innerStream = null;
            return Write(fileFullName, out innerStream, !_rawResource);
        }

        public static Stream Write(string fileFullName, out Stream innerStream, bool encrypt)
        {
            IDisposable cryptor = null;
            innerStream = null;
            AesCryptoServiceProvider provider = null;

            try
            {
                // FileMode.Create truncates an existing file, and WriteThrough sends writes
                // through to the disk. innerStream exposes the raw file even when the returned
                // stream encrypts.
                innerStream = new AlsarenFileStream(fileFullName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65535, FileOptions.WriteThrough);
                if (!encrypt)
                    return innerStream;

                Verify();

                provider = new AesCryptoServiceProvider();
                cryptor = provider.CreateEncryptor(_key, _seeds);

                // The final padded block reaches innerStream only when the returned stream is
                // flushed or disposed.
                return new AlsarenCryptoStream(innerStream, provider, (ICryptoTransform)cryptor, CryptoStreamMode.Write);
                
            }
            catch(Exception ex)
            {
                if (cryptor != null)
                    cryptor.Dispose();

                if(provider != null)
                    provider.Dispose();

                if (innerStream != null)
                {
                    innerStream.Dispose();
                    // Reset so the out parameter never carries a disposed stream.
                    innerStream = null;
                }

                throw new IOException(string.Format("Failed to write file {0}. ex:{1}", fileFullName, ex.Message));
            }
        }

        public static void UpdateRawResource(bool isRawResource)
        {
            // Affects only the overloads without a mode flag; a key that is already loaded is
            // kept.
            _rawResource = isRawResource;
        }
    }

    internal class AlsarenCryptoStream: CryptoStream
    {
        private Stream _stream;
        private AesCryptoServiceProvider _provider;
        private ICryptoTransform _transform;

        public AlsarenCryptoStream(Stream stream, AesCryptoServiceProvider provider, ICryptoTransform transform, CryptoStreamMode mode)
            :base(stream, transform, mode)
        {
            _stream = stream;
            _provider = provider;
            _transform = transform;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Base disposal writes any final block and closes the inner stream before the
                // transform and provider are released.
                base.Dispose(disposing);

                if(_transform != null)
                    _transform.Dispose();
                _transform = null;

                if (_provider != null)
                    _provider.Dispose();
                _provider = null;
            }
            catch
            {
                // If disposal throws, the inner stream is still closed before the exception is
                // rethrown.
                if (_stream != null)
                {
                    _stream.Dispose();
                    _stream = null;
                }

                throw;
            }
        }

        public override string ToString()
        {
            return               _stream?.ToString() ?? "N/A";
        }
    }
}
