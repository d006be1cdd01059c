// Stand-in for the in-house DICOM library's network stack: the SCUs hand each call on to a tool of
// Debian's dcmtk (echoscu, storescu, findscu, img2dcm, dcm2xml, dcmpsprt, dcmprscu), which must be
// on the PATH. A tool runs to its end (or until the SCU aborts it); what it wrote tells the result.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Alsaren.Models.Dicom.Network.SCU;

namespace Alsaren.Models.Dicom
{
    internal static class Dcmtk
    {
        /// <summary>Runs a tool to its end and gives its exit code; output is what it wrote.</summary>
        internal static int Run(DicomScu scu, string tool, IEnumerable<string> args, out string output)
        {
            var info = new ProcessStartInfo(tool, string.Join(" ", args.Select(Quote)))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
            };
            using (var process = Process.Start(info))
            {
                if (scu != null) scu.Running = process;
                var errors = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + errors.Result;
                process.WaitForExit();
                if (scu != null) scu.Running = null;
                return process.ExitCode;
            }
        }

        /// <summary>Runs a tool that must succeed; see <see cref="ThrowOnFailure"/>.</summary>
        internal static void Check(DicomScu scu, string tool, IEnumerable<string> args)
        {
            string output;
            var code = Run(scu, tool, args, out output);
            ThrowOnFailure(tool, code, output);
        }

        /// <summary>
        /// A tool failed when it ended with an exit code or wrote an error (E:) or fatal (F:) line:
        /// a peer that could not be reached throws SocketException, anything else DicomScuException.
        /// </summary>
        internal static void ThrowOnFailure(string tool, int code, string output)
        {
            if (output.Contains("TCP Initialization Error"))
                throw new SocketException((int)SocketError.ConnectionRefused);
            if (code != 0 || Regex.IsMatch(output, "^[EF]: ", RegexOptions.Multiline))
                throw new DicomScuException(string.Format("{0} ended with {1}: {2}", tool, code, output.Trim()));
        }

        private static string Quote(string arg)
        {
            return arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0 ? arg : "\"" + arg.Replace("\"", "\\\"") + "\"";
        }
    }
}
