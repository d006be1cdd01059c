/*
 * Unpacks and places the native runtimes that the app loads from its base directory, using 7za
 * through CompressHelper. Decompress sets the 7za path first. It then handles the Emgu, CefSharp
 * and TRTC archives and copies libSkiaSharp into Commons. Each step picks the x64 or x86 variant
 * from the process bitness, and most skip extraction when the target folder already exists.
 * DecompressCefSharpIfFileMissing extracts the browser archive again when IsCefSharpValid finds
 * the installed files incomplete or the wrong version.
 */
using Alsaren.IUS.Common.Log;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace vCloud.Windows.Utilities
{
    /// <summary>
    /// dat文件解压工具
    /// </summary>
    internal class DatFileDecompression
    {
        /// <summary>
        /// Returns true only when the Emgu step placed VC runtime files; the TRTC and SkiaSharp
        /// steps catch and log their own failures, while an exception from the Emgu or CefSharp
        /// step makes the result false.
        /// </summary>
        public static bool Decompress(string newVersion)
        {
            try
            {
                string directoryCurrent = AppDomain.CurrentDomain.BaseDirectory;

                // Must run first, because every later extraction calls 7za through the path set
                // here.
                Set7zPath(directoryCurrent);

                bool isRuntimeOk = DecompressEmgu(directoryCurrent);
                DecompressCefSharp(directoryCurrent);
                DecompressTRTC(directoryCurrent, newVersion);
                InitSkiaSharp(directoryCurrent);


                return isRuntimeOk;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Dat file decompression fail {ex}");

                return false;
            }
        }


        public static void DecompressCefSharpIfFileMissing()
        {
            if (IsCefSharpValid())
            {
                return;
            }
            string directoryCurrent = AppDomain.CurrentDomain.BaseDirectory;

            // Picks Browser64.dat or Browser86.dat from the running process's bitness.
            var suffix = Environment.Is64BitProcess ? "64" : "86"; 

            string cefshapFolderPath = Path.Combine(directoryCurrent, "Commons", "CefSharp");
            // Unlike DecompressCefSharp, this extracts without checking whether the folder exists
            // and leaves the other-bitness folder in place.
            CompressHelper.DeCompressAll(Path.Combine(cefshapFolderPath, "Browser" + suffix + ".dat"), cefshapFolderPath);
        }

        /// <summary>
        /// Checks the CefSharp folder for this bitness: the main dll version, chrome_elf.dll, at
        /// least 20 top-level files, a locales folder with at least 3 files and a swiftshader
        /// folder with at least 2.
        /// </summary>
        private static bool IsCefSharpValid()
        {
            string processFolder = GetProcessFolder();
            string cefshapPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Commons", "CefSharp", processFolder);
            if (!Directory.Exists(cefshapPath))
            {
                return false;
            }
            var cefShapDll = Path.Combine(cefshapPath, "CefSharp.WinForms.dll");

            // A missing CefSharp.WinForms.dll does not fail the check by itself; only a present
            // one with another version does.
            if (File.Exists(cefShapDll))
            {
                //版本不符合的话，也直接删除
                var targetVersion = "88.2.90.0";
                var fileVersion = FileVersionInfo.GetVersionInfo(cefShapDll).FileVersion;
                if (fileVersion != targetVersion)
                {
                    // Deletes the whole mismatched folder, so the caller's extraction fills it
                    // again.
                    Directory.Delete(cefshapPath, true);
                    return false;
                }
            }

            string chrome_elf = Path.Combine(cefshapPath, "chrome_elf.dll");

            if (!File.Exists(chrome_elf))
            {
                return false;
            }

            DirectoryInfo folder = new DirectoryInfo(cefshapPath);
            if (folder.GetFiles().Length < 20)
            {
                return false;
            }

            string suffix = "locales";
            string localePath = Path.Combine(cefshapPath, suffix);
            if (!Directory.Exists(localePath))
            {
                return false;
            }

            DirectoryInfo localeDirectory = new DirectoryInfo(localePath);
            if (localeDirectory.GetFiles().Length < 3)
            {
                return false;
            }


            string dllSuffix = "swiftshader";
            string dllsPath = Path.Combine(cefshapPath, dllSuffix);
            if (!Directory.Exists(dllsPath))
            {
                return false;
            }

            DirectoryInfo dllDirectory = new DirectoryInfo(dllsPath);
            if (dllDirectory.GetFiles().Length < 2)
            {
                return false;
            }

            return true;
        }

        private static void DecompressCefSharp(string baseDirectory)
        {
            // processFolder names this process's bitness, and the reversal names the other one: a
            // 64-bit process gets x64 and x86.
            var processFolder = GetProcessFolder();
            var revrsalProcessFolder = GetProcessFolder(true);

            var suffix = Environment.Is64BitProcess ? "64" : "86"; 

            string cefshapFolderPath = Path.Combine(baseDirectory, "Commons", "CefSharp");

            var decompressDstPath = Path.Combine(cefshapFolderPath, processFolder);
            if (!Directory.Exists(decompressDstPath))
            {
                // Extracts into the CefSharp root, so the folder layout inside the archive decides
                // where the files land.
                CompressHelper.DeCompressAll(Path.Combine(cefshapFolderPath, "Browser" + suffix + ".dat"), cefshapFolderPath);
            }

            // Removes the other bitness's folder, so only the current one remains.
            var delSource = Path.Combine(cefshapFolderPath, revrsalProcessFolder);
            if (Directory.Exists(delSource))
            {
                Directory.Delete(delSource, true);
            }
        }

        private static void Set7zPath(string baseDirectory)
        {
            // Relative to the base directory; Path7za is a static setting shared by all later
            // SevenZipNET calls.
            SevenZipNET.SevenZipBase.Path7za = Path.Combine(baseDirectory, @"Commons/7z/7za.exe");
        }

        /// <summary>
        /// 解压Emgu运行时
        /// </summary>
        /// <param name="baseDirectory"></param>
        private static bool DecompressEmgu(string baseDirectory)
        {
            var suffix = Environment.Is64BitProcess ? "x64" : "x86";
            var emguPath = Path.Combine(baseDirectory, "Commons", "Emgu");
            var targetPath = Path.Combine(emguPath, suffix);
            var emguDatPath = Path.Combine(emguPath, Environment.Is64BitProcess ? "Emgu64.dat" : "Emgu86.dat");

            if (!Directory.Exists(targetPath))
            {
                // Extracts only entries matching x64 or x86 into the Emgu folder.
                CompressHelper.DeCompressWildCard(emguDatPath, emguPath, suffix);
            }

            // Short-circuits: VC runtime files are extracted only when the OS version is below 6.2
            // and vcruntime140.dll is absent. For example, on 6.1 without the dll ExtractVCRedis
            // runs, while on 10.0 nothing is extracted and the result is false.
            var thresholdVersion = new Version("6.2");
            return Environment.OSVersion.Version.CompareTo(thresholdVersion) < 0 && !IsVcRuntime140Existed() &&
                   ExtractVCRedis(baseDirectory, emguDatPath);
        }
        /// <summary>
        /// 解压TRTC组件
        /// </summary>
        /// <param name="baseDirectory">exe应用程序的当前路径</param>
        /// <returns></returns>
        private static bool DecompressTRTC(string baseDirectory, string newVersion)
        {
            try
            {
                var suffix = Environment.Is64BitProcess ? "x64" : "x86";
                var trtcPath = Path.Combine(baseDirectory, "Commons", "TRTC");
                var targetPath = Path.Combine(trtcPath, suffix);
                var trtcDatPath = Path.Combine(trtcPath, Environment.Is64BitProcess ? "TRTC64.dat" : "TRTC86.dat");

                //如果重新解压的条件是文件夹不存在，或者当前版本比缓存中的版本新
                if (!Directory.Exists(targetPath) || !File.Exists("myversion_" + newVersion))
                {
                    CompressHelper.DeCompressAll(trtcDatPath, Path.Combine(trtcPath, suffix));
                }

                var manageLiteATV = Path.Combine(trtcPath, suffix, "ManageLiteAV.dll");
                var appCommonPath = Path.Combine(baseDirectory, "Commons", "ManageLiteAV.dll");
                // Removes any ManageLiteAV.dll lying directly in Commons; the copy loaded below
                // comes from the bitness folder.
                if (File.Exists(appCommonPath))
                {
                    File.Delete(appCommonPath);
                }
                //解压ucrtbase.dll
                var ucrtbase = Path.Combine(trtcPath, suffix, "ucrtbase.dll");
                if (File.Exists(ucrtbase))
                {
                    var appCommonUcrtbase = Path.Combine(baseDirectory, "ucrtbase.dll");
                    if (File.Exists(appCommonUcrtbase))
                    {
                        File.Delete(appCommonUcrtbase);
                    }
                    // Copies this bitness's ucrtbase.dll next to the exe, replacing any existing
                    // copy.
                    File.Copy(ucrtbase, Path.Combine(baseDirectory, "ucrtbase.dll"), true);
                }
                if (File.Exists(manageLiteATV))
                {
                    // Sets the process-wide working directory to the base directory before the
                    // load, so relative lookups then resolve there.
                    Environment.CurrentDirectory = baseDirectory;
                    // Loads the managed wrapper into the process from its full path.
                    Assembly.UnsafeLoadFrom(manageLiteATV);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineWarn($"DecompressTRTC error {ex}");
                return false;
            }
        }
        /// <summary>
        /// 初始化SkiaSharp
        /// </summary>
        /// <param name="baseDirectory"></param>
        private static bool InitSkiaSharp(string baseDirectory)
        {
            try
            {
                var suffix = Environment.Is64BitProcess ? "x64" : "x86";

                var sourcePath = Path.Combine(baseDirectory, suffix, "libSkiaSharp.dll");
                var targetPath = Path.Combine(baseDirectory, "Commons", "libSkiaSharp.dll");

                // Overwrites the Commons copy on each run; a missing source is logged as a warning
                // and returns false.
                File.Copy(sourcePath, targetPath, true);
                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineWarn($"InitSkiaSharp error {ex}");
                return false;
            }
        }

        /// <summary>
        /// 提取VCRedis
        /// </summary>
        /// <param name="baseDirectory"></param>
        /// <param name="targetDat"></param>
        /// <returns>显示返回成功和失败，是为了在外面统一移出</returns>
        private static bool ExtractVCRedis(string baseDirectory, string targetDat)
        {
            // Skipped when ucrtbase.dll already sits in the base directory, which DecompressTRTC
            // can have copied there on an earlier run.
            if (!File.Exists(Path.Combine(baseDirectory, "ucrtbase.dll")))
            {
                // Pulls entries matching Environment from the Emgu archive into the base
                // directory.
                CompressHelper.DeCompressWildCard(targetDat, baseDirectory, "Environment");
                DirectoryInfo environment = new DirectoryInfo(Path.Combine(baseDirectory, "Environment"));
                if (environment.Exists)
                {
                    #region 移动文件夹内的文件到相对目录

                    // Moves only the top-level files up into the base directory; MoveTo throws if
                    // a same-named file is already there, and Decompress turns that into false.
                    var parameters = environment.GetFiles().ToList();
                    foreach (var fileInfo in parameters)
                    {
                        fileInfo.MoveTo(Path.Combine(baseDirectory, fileInfo.Name));
                    }
                    #endregion

                    // Deletes the emptied Environment folder together with anything left inside
                    // it.
                    environment.Delete(true);
                    return true;
                }
            }
            //如果存在ucrtbase，我们假设emgu运行时已经存在了
            return false;
        }

        private static bool Is64BitProcess()
        {
            return System.Environment.Is64BitProcess;
        }

        /// <summary>
        /// Returns x64 for a 64-bit process unless isReversal flips it; a 64-bit process with
        /// reversal gets x86.
        /// </summary>
        private static string GetProcessFolder(bool isReversal = false)
        {
            return Is64BitProcess() != isReversal ? "x64" : "x86";
        }

        private static bool IsVcRuntime140Existed()
        {
            // Looks only in the Windows system folder, not in the app's own directory.
            var vcRuntimeFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "vcruntime140.dll");
            if (File.Exists(vcRuntimeFile))
            {
                return true;
            }

            return false;
        }

    }
}
