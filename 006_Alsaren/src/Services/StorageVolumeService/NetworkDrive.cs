/*
 * Maps, unmaps and restores network drive letters, and turns drive-letter paths into UNC paths,
 * through the Windows networking functions in mpr.dll. An instance carries the share, the local
 * letter and the option switches. MapDrive builds a NetResource from them, folds the switches into
 * a flag word and passes both to WNetAddConnection2W. UnMapDrive and GetUNCPath are static and
 * work from a drive or path string alone. Positive Win32 error codes are logged, and 0 means
 * success.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Alsaren.Infrastructure;

namespace Alsaren.Services.StorageVolumeService
{
    public class NetworkDrive
    {
        #region Types

        /// <summary>
        /// Sequential layout with LPWStr strings matches the native structure that the Unicode
        /// connection call reads, so the field order must stay as it is.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string LocalName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string RemoteName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Comment;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Provider;
        } 

        #endregion

        #region Constants

        private const int ResourcetypeDisk = 0x1;
        private const int ConnectInteractive = 0x8;
        private const int ConnectPrompt = 0x10;
        /// <summary>
        /// Equal to 1, the amount ZMapDrive adds with flags++ when Persistent is set.
        /// </summary>
        private const int ConnectUpdateProfile = 0x1;
        private const int ConnectCmdSavecred = 0x00001000;

        #endregion

        #region Functions

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2W(ref NetResource pstNetRes, string password, string username,
        int flags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        [DllImport("mpr.dll")]
        private static extern int WNetRestoreConnectionW(int phWnd, string localDrive);

        /// <summary>
        /// length counts characters; it is passed in as the buffer capacity.
        /// </summary>
        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);
        #endregion

        #region Properties

        public bool SaveCredentials { get; set; }

        public bool Persistent { get; set; }

        public bool Force { get; set; }

        public bool PromptForCredentials { get; set; }

        /// <summary>
        /// Keeps the first character and appends a colon, so "Z:\share" becomes "Z:"; an empty
        /// string gives an empty letter.
        /// </summary>
        public string LocalDrive
        {
            get { return _drive; }
            set
            {
                if (value.Length < 1)
                {
                    _drive = "";
                }
                else
                {
                    _drive = value.Substring(0, 1) + ":";
                }
            }
        }
        public string ShareName { get; set; }
        #endregion

        #region Methods

        public int MapDrive()
        {
            return ZMapDrive(null, null);
        }

        public int MapDrive(string password)
        {
            return ZMapDrive(null, password);
        }

        public int MapDrive(string username, string password)
        {
            return ZMapDrive(username, password);
        }

        /// <summary>
        /// Backslashes are stripped, so "Z:\" becomes "Z:". Returns -1 for null or empty input and
        /// 0 on success; any positive Win32 error is logged and returned. force defaults to true,
        /// disconnecting even with open files.
        /// </summary>
        public static int UnMapDrive(string drive, bool force = true)
        {
            if (string.IsNullOrEmpty(drive))
            {
                return -1;
            }
            var driveLetter = drive.Replace(@"\", string.Empty);
            var result = WNetCancelConnection2(driveLetter, 0, force);
            if (result > 0)
            {
                Logger.WriteLineError("Unmap Drive error: {0}", new Win32Exception(result));
            }
            return result;
        }

        public void RestoreDrives()
        {
            ZRestoreDrive();
        }
        /// <summary>
        /// 转换为UNC路径
        /// </summary>
        /// <param name="originalPath"></param>
        /// <returns></returns>
        public static string GetUNCPath(string originalPath)
        {
            // A 512-character buffer; size tells WNetGetConnection its capacity.
            var sb = new StringBuilder(512);
            var size = sb.Capacity;

            // look for the {letter}: combination ...
            if (originalPath.Length <= 2 || originalPath[1] != ':') return originalPath;
            // don't use char.IsLetter here - as that can be misleading
            // the only valid drive letters are a-z && A-Z.
            var c = originalPath[0];
            if (c < 'a' || c > 'z')
            {
                if (c < 'A' || c > 'Z')
                {
                    return originalPath;
                }
            }

            // A non-zero result, as for a local or unconnected letter, leaves the path as given.
            var error = WNetGetConnection(originalPath.Substring(0, 2), sb, ref size);
            if (error != 0)
            {
                return originalPath;
            }

            var dir = new DirectoryInfo(originalPath);
            // Strips the root and joins the rest to the share. Example: Z:\docs\a.txt with Z:
            // mapped to \\srv\share has root Z:\ of length 3, leaving docs\a.txt, which yields
            // \\srv\share\docs\a.txt.
            var path = Path.GetFullPath(originalPath).Substring(Path.GetPathRoot(originalPath).Length);
            return Path.Combine(sb.ToString().TrimEnd(), path);
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Scope, display type and usage are fixed, and flags add up the chosen options. Example:
        /// SaveCredentials, Persistent and PromptForCredentials together give 0x1000 + 1 + 0x8 +
        /// 0x10 = 0x1019.
        /// </summary>
        private int ZMapDrive(string username, string password)
        {
            NetResource myResource = new NetResource();

            myResource.Scope = 2;
            myResource.Type = ResourcetypeDisk;// RESOURCETYPE_DISK
            myResource.DisplayType = 3; // RESOURCEDISPLAYTYPE_DIRECTORY
            myResource.Usage = 1; // RESOURCEUSAGE_CONNECTABLE
            myResource.RemoteName = ShareName;
            myResource.LocalName = _drive;

            var flags = 0;

            if (SaveCredentials)
            {
                flags = flags + ConnectCmdSavecred;
            }

            if (Persistent)
            {
                flags++;
            }

            if (PromptForCredentials)
            {
                flags = flags + ConnectInteractive + ConnectPrompt;
            }

            // Empty strings are turned into null, so an empty username or password reaches the API
            // as no value.
            if (username == "")
            {
                username = null;
            }

            if (password == "")
            {
                password = null;
            }

            var result = WNetAddConnection2W(ref myResource, password, username, flags);
            if (result > 0)
            {
                Logger.WriteLineError("Map Drive error: {0}", new Win32Exception(result));
            }
            return result;
        }

        private void ZRestoreDrive()
        {
            // Passes no window handle and a null drive name; any positive error is logged but not
            // returned.
            var result = WNetRestoreConnectionW(0, null);
            if (result > 0)
            {
                Logger.WriteLineError("Restoremap Drive error: {0}", new Win32Exception(result));
            }
        }
        // Private members

        private string _drive = "z:";

        #endregion Functions
    }
}
