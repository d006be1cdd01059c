// Stand-in for the cloud server's store of organisations and upgrade files (the server is not in the sources):
// organizations.json keeps the organisations terminals are added to; a package's files are kept beside it.
using System;
using System.Collections.Generic;
using System.IO;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using vCloud.Windows.Utilities;

namespace vCloud.Server
{
    public partial class CloudData
    {
        private List<Organization> _organizations;

        public List<Organization> Organizations => _organizations ?? (_organizations = Load<List<Organization>>("organizations.json"));

        public void SaveOrganizations() => Save("organizations.json", Organizations);

        public void SaveTerminals() => Save("terminals.json", Terminals);

        /// <summary>
        /// The files of the newest package of a platform and program type, kept as installed in the folder named by its
        /// version beside it (upgrade/&lt;platform&gt;/&lt;type&gt;/&lt;version&gt;/), listed as the client lists its
        /// install ("RootPath\" and the path in that folder, with the file's MD5 code in upper-case hex); each is kept in
        /// files/ under its MD5 code, the token the client fetches it by.
        /// </summary>
        public Dictionary<string, UpgradeFileInfo> StorePackageFiles(UpgradePlatform platform, UpgradeType type)
        {
            var files = new Dictionary<string, UpgradeFileInfo>();
            var package = FindPackage(platform, type);
            var folder = package == null ? null : Path.Combine(Path.GetDirectoryName(package.Item1), package.Item2.ToString());
            foreach (var file in folder != null && Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0])
            {
                var data = File.ReadAllBytes(file);
                var md5 = BitConverter.ToString(MD5.GetHash(data)).Replace("-", string.Empty);
                File.WriteAllBytes(FilePath(md5), data);
                var info = new FileInfo(file);
                files.Add(@"RootPath\" + file.Substring(folder.Length + 1).Replace('/', '\\'), new UpgradeFileInfo
                {
                    Md5Code = md5, Size = data.Length, LastWriteTime = info.LastWriteTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"),
                    FileVersion = $"{info.LastWriteTimeUtc:yyyyMMddHHmmss}.{data.Length}"
                });
            }
            return files;
        }
    }

    /// <summary>
    /// An organisation terminals are added to, with the place the add page picks it by.
    /// </summary>
    public class Organization
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; } = string.Empty;
        public string Country { get; set; } = string.Empty;
        public string Province { get; set; } = string.Empty;
        public string City { get; set; } = string.Empty;
    }
}
