namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    using System;
    using Protocol.Infrastructures;
    using Alsaren.vCloud.Common.Storage.ObjectStorageInfo.Interface;

    /// <summary>
    /// Set by a handler to report whether drawing is allowed.
    /// </summary>
    public class DrawableEventArgs : EventArgs
    {
        public bool CanDrawable { get; set; }
    }

    public class ChangedContactAvatar : IChangedContactInfo
    {
        public string ContactId { get; }

        public byte[] SmallAvatar { get; }

        public ChangedContactAvatar(string contactId, byte[] smallAvatar)
        {
            ContactId = contactId;
            SmallAvatar = smallAvatar;
        }
    }

    public class ChangedContactDisplayName : IChangedContactInfo
    {
        public string ContactId { get; }

        public string DisplayName { get; }

        public ChangedContactDisplayName(string contactId, string displayName)
        {
            ContactId = contactId;
            DisplayName = displayName;
        }
    }

    public class PlayCache
    {
        public string TerminalId { get; }

        public int Count { get; set; }

        public System.Collections.Generic.IList<ChannelDescription> Descriptions { get; }

        public PlayCache(string terminalId)
        {
            TerminalId = terminalId;
            // A new cache starts at one play; Count is expected to be changed as plays are added
            // or released.
            Count = 1;
            Descriptions = new System.Collections.Generic.List<ChannelDescription>();
        }
    }

    public class UrlNotification
    {
        public string Id;
        public string LiveUrl;
        public OpenVideoStatus OpenStatus;

        public ChannelDescription Description;

        public LoginSource TerminalSource;
    }

    public class PackageInfo
    {
        public Version Version { get; }

        public string Url { get; }

        /// <summary>
        /// Holds the MD5 hash bytes of the package file, to check the download against.
        /// </summary>
        public byte[] FileMD5 { get; }

        /// <summary>
        /// Where the package's files are kept: the upgrade file server at Url, or object storage.
        /// </summary>
        public StorageType StorageType { get; set; }

        /// <summary>
        /// Signs the object storage requests of an object storage package.
        /// </summary>
        public IObjectStorageSign UpGradeUFileSign { get; set; }

        /// <summary>
        /// Address of the package's file list on object storage.
        /// </summary>
        public string FileListUrl { get; set; }

        public UpgradeTypeEnum UpgadeType { get; set; }

        public string Description { get; set; }

        public PackageInfo(Version version, string url, byte[] fileMd5)
        {
            Version = version;
            Url = url;
            FileMD5 = fileMd5;
        }
    }

    public class NewVersionFoundEventArgs : EventArgs
    {
        public PackageInfo PackageInfo { get; }

        public bool NeedUpgrade { get; set; }

        /// <summary>
        /// True when the result is shown to the user as that of a check the user asked for: a
        /// version the upgrader's check finds is (the main window offers its download).
        /// </summary>
        public bool IsManualCheck { get; }

        public VersionCheckStatus VersionCheckStatus { get; }

        /// <summary>
        /// A new version found by the upgrader's check, not downloaded yet: shown to the user.
        /// </summary>
        public NewVersionFoundEventArgs(PackageInfo packageInfo)
            : this(true, VersionCheckStatus.NewVersionCanBeDownloaded, packageInfo)
        {
        }

        public NewVersionFoundEventArgs(bool isManualCheck, VersionCheckStatus versionCheckStatus, PackageInfo packageInfo)
        {
            // Defaults to upgrading; a handler sets NeedUpgrade to false to skip this version.
            NeedUpgrade = true;
            IsManualCheck = isManualCheck;
            VersionCheckStatus = versionCheckStatus;
            PackageInfo = packageInfo;
        }
    }

    public class LoginArgs : EventArgs
    {
        public LoginStatus LoginStatus { get; }

        /// <summary>
        /// True when the login completed without a connection to the server.
        /// </summary>
        public bool IsOffLine { get; }

        public LoginArgs(bool isOffLine, LoginStatus loginStatus)
        {
            IsOffLine = isOffLine;
            LoginStatus = loginStatus;
        }
    }

    public class LogOffArgs : EventArgs
    {
        public LogoffStatus LogoffStatus { get; }

        public LogOffArgs(LogoffStatus logoffStatus)
        {
            LogoffStatus = logoffStatus;
        }
    }
}
