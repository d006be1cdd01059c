/*
 * Finds an Alsaren\Upgrade or Alsaren\Upgrade\FPGA folder on a USB-attached drive.
 * OnetrieveAvailableUsbDrives walks WMI from USB disk drives to their partitions and then to their
 * logical disks, collects the drive letters, and matches them against DriveInfo.GetDrives. Both
 * public lookups use that drive list. Each probes every drive root for its fixed relative folder
 * and returns the full path, or an empty string when no drive has it. Any exception, such as a WMI
 * failure, is logged and also yields an empty string.
 */
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Globalization;
using Alsaren.Infrastructure;

namespace Alsaren.Services.StorageVolumeService
{
    /// <summary>
    /// This is a helper class which locates the upgrade folders on the attached USB drives.
    /// </summary>
    public class UpgradeHelper
    {
        /// <summary>
        /// Both paths are relative to a drive root, so with root E:\ Path.Combine yields
        /// E:\Alsaren\Upgrade.
        /// </summary>
        private const string UpgradeFolder = @"Alsaren\Upgrade";
        private const string UpgradeFpgaFolder = @"Alsaren\Upgrade\FPGA";

        public static string GetUpgradeFolder()
        {
            string upgradeFolder = string.Empty;

            try
            {
                IEnumerable<DriveInfo> driveInfos = OnetrieveAvailableUsbDrives();

                // Every USB drive is probed and a later match overwrites an earlier one, so when
                // two drives carry the folder, the last one in enumeration order is returned.
                foreach (DriveInfo driveInfo in driveInfos)
                {
                    string rootFolder = driveInfo.RootDirectory.ToString();
                    string raidUpgradeFolder = Path.Combine(rootFolder, UpgradeFolder);
                    if (Directory.Exists(raidUpgradeFolder))
                    {
                        upgradeFolder = raidUpgradeFolder;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure anywhere, including in the WMI walk, discards any partial result and
                // returns the empty string.
                Logger.WriteLineError("Failed to get the upgrade folder. {0}", ex);
                upgradeFolder = string.Empty;
            }
            return upgradeFolder;
        }

        /// <summary>
        /// Same probe as GetUpgradeFolder, but for the FPGA subfolder; the result is empty when no
        /// drive has it.
        /// </summary>
        public static string GetUpgradeFpgaFolderFromUsb()
        {
            string upgradeFpgaFolder = string.Empty;

            try
            {
                IEnumerable<DriveInfo> driveInfos = OnetrieveAvailableUsbDrives();

                foreach (DriveInfo driveInfo in driveInfos)
                {
                    string rootFolder = driveInfo.RootDirectory.ToString();
                    string raidUpgradeFpgaFolder = Path.Combine(rootFolder, UpgradeFpgaFolder);
                    if (Directory.Exists(raidUpgradeFpgaFolder))
                    {
                        upgradeFpgaFolder = raidUpgradeFpgaFolder;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLineError("Failed to get the upgrade folder. {0}", ex);
                upgradeFpgaFolder = string.Empty;
            }
            return upgradeFpgaFolder;
        }

        /// <summary>
        /// Queries all USB drives.
        /// </summary>
        /// <returns>All USB drives.</returns>
        private static IEnumerable<DriveInfo> OnetrieveAvailableUsbDrives()
        {
            List<char> driveLetters = new List<char>();

            ManagementObjectSearcher s = new ManagementObjectSearcher();
            // This is the first of three WMI steps: select the USB disk drives, then follow each
            // to its partitions, then each partition to its logical disks.
            s.Query = new ObjectQuery("select * from Win32_DiskDrive where InterfaceType='USB'");
            ManagementObjectSearcher searcher = s;
            ManagementObjectCollection drivers = searcher.Get();
            Trace.WriteLine(string.Format("Total {0} drivers found", drivers.Count));

            foreach (ManagementObject driver in drivers)
            {
                s = new ManagementObjectSearcher();
                // Doubled braces are literal braces in string.Format; the disk drive's DeviceID is
                // inserted into the WQL associators query.
                s.Query = new ObjectQuery(string.Format(CultureInfo.InvariantCulture, "associators of {{Win32_DiskDrive.DeviceID='{0}'}} where AssocClass = Win32_DiskDriveToDiskPartition", driver["DeviceID"]));
                ManagementObjectSearcher partitionsSearcher = s;
                Trace.WriteLine(string.Format("Driver:{0}", driver["DeviceID"]));

                foreach (ManagementObject partitions in partitionsSearcher.Get())
                {
                    s = new ManagementObjectSearcher();
                    s.Query = new ObjectQuery(string.Format(CultureInfo.InvariantCulture, "associators of {{Win32_DiskPartition.DeviceID='{0}'}} where AssocClass= Win32_LogicalDiskToPartition", partitions["DeviceID"]));
                    ManagementObjectSearcher logicalPartitions = s;
                    Trace.WriteLine(string.Format("partition:{0}", partitions["DeviceID"]));

                    foreach (ManagementObject logical in logicalPartitions.Get())
                    {
                        // Adds the one logical partition to the list.
                        driveLetters.Add(GetDriveLetter(logical["Name"].ToString()));
                        Trace.WriteLine(string.Format("logical:{0}", logical["Name"]));
                        logical.Dispose();
                    }

                    partitions.Dispose();
                }

                driver.Dispose();
            }

            searcher.Dispose();

            // Only letters are collected in the loops; GetDriveInfos turns them into DriveInfo
            // objects.
            return GetDriveInfos(driveLetters);
        }

        /// <summary>
        /// Gets the drive information objects by filtering the drive letters.
        /// </summary>
        /// <param name="driveLetters">The drive letters.</param>
        /// <returns>Drive information object.</returns>
        private static IEnumerable<DriveInfo> GetDriveInfos(IEnumerable<char> driveLetters)
        {
            // Keeps the system drives whose letter matches a collected one, ignoring case; ToList
            // evaluates the filter now rather than on each later enumeration.
            return DriveInfo.GetDrives().Where(x => driveLetters.Select(y => char.ToUpperInvariant(y)).Contains(char.ToUpperInvariant(GetDriveLetter(x.Name)))).ToList();
        }

        private static char GetDriveLetter(string name)
        {
            // Returns the first letter character, so both E: and E:\ give 'E'; a name with no
            // letter makes First throw, which the public callers turn into an empty result.
            return name.First(x => char.IsLetter(x));
        }
    }
}
