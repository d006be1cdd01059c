// Stand-in for the in-house IO library's FTP uploader: one FTP account and base folder, folder
// checks under that folder and file uploads into dated sub-folders. The FTP work is FluentFTP's;
// each call opens its own connection, and Abort closes the one in progress and refuses further
// calls until Reset.
using System;
using System.IO;
using FluentFTP;

namespace Alsaren.Models.IO.Utilities
{
    public class FtpUploader
    {
        private readonly object _locker = new object();
        private FtpClient _client;
        private bool _aborted;

        public FtpUploader(string host, int port, string folder, string account, string password)
        {
            Host = host;
            Port = port;
            Folder = folder;
            Account = account;
            Password = password;
        }

        public string Host { get; private set; }

        public int Port { get; private set; }

        public string Folder { get; private set; }

        public string Account { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// Whether the folder <paramref name="name"/> exists in the base folder; gives the base folder
        /// as <paramref name="currentFolder"/> and the name as <paramref name="serverVariableFolder"/>.
        /// </summary>
        public bool FolderExists(string name, ref string currentFolder, ref string serverVariableFolder)
        {
            currentFolder = BaseFolder();
            serverVariableFolder = name;
            var path = Combine(currentFolder, name);
            return Run(client => client.DirectoryExists(path));
        }

        public void CreateFolder(string currentFolder, string serverVariableFolder)
        {
            var path = Combine(currentFolder, serverVariableFolder);
            Run(client => client.CreateDirectory(path, false));
        }

        /// <summary>Deletes the folder <paramref name="name"/> of the base folder, with its content.</summary>
        public void DeleteFolder(string name)
        {
            var path = Combine(BaseFolder(), name);
            Run(client =>
            {
                client.DeleteDirectory(path);
                return true;
            });
        }

        /// <summary>Uploads the file into the folder <paramref name="folderName"/> of the base folder; false when it fails.</summary>
        public bool Upload(string folderName, string filePath)
        {
            try
            {
                var remotePath = Combine(Combine(BaseFolder(), folderName), Path.GetFileName(filePath));
                return Run(client => client.UploadFile(filePath, remotePath, FtpRemoteExists.Overwrite, true) == FtpStatus.Success);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Abort()
        {
            FtpClient client;
            lock (_locker)
            {
                _aborted = true;
                client = _client;
            }
            if (client != null)
            {
                client.Dispose();
            }
        }

        public void Reset()
        {
            lock (_locker)
            {
                _aborted = false;
            }
        }

        private T Run<T>(Func<FtpClient, T> action)
        {
            var client = new FtpClient(Host, Account, Password, Port);
            lock (_locker)
            {
                if (_aborted)
                {
                    client.Dispose();
                    throw new OperationCanceledException("FTP uploader aborted");
                }
                _client = client;
            }
            try
            {
                client.Connect();
                return action(client);
            }
            finally
            {
                lock (_locker)
                {
                    if (_client == client) _client = null;
                }
                client.Dispose();
            }
        }

        private string BaseFolder()
        {
            return "/" + (Folder ?? string.Empty).Replace('\\', '/').Trim('/');
        }

        private static string Combine(string folder, string name)
        {
            return folder.TrimEnd('/') + "/" + name;
        }
    }
}
