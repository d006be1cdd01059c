using System.IO;
using System.IO.Compression;

namespace Alsaren.vCloud.Upgrade
{
    /// <summary>
    /// Packs a folder into a zip file, as the client's exports (logs, exam images, consultation
    /// records) leave them: the folder's files and subfolders at the top of the archive.
    /// </summary>
    public static class ZipHelper
    {
        public static void Zips(string sourceFolder, string zipFile)
        {
            if (File.Exists(zipFile))
            {
                File.Delete(zipFile);
            }
            var root = Path.GetFullPath(sourceFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (var zipStream = new FileStream(zipFile, FileMode.CreateNew))
            using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Create))
            {
                foreach (var file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                {
                    var entryName = file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                    using (var entryStream = archive.CreateEntry(entryName, CompressionLevel.Optimal).Open())
                    using (var fileStream = File.OpenRead(file))
                    {
                        fileStream.CopyTo(entryStream);
                    }
                }
            }
        }
    }
}
