/*
 * Serves FTP on loopback to one client at a time, on a background thread that runs from
 * construction until Dispose stops the listener. Each session reads CRLF command lines and records
 * each one in Commands. It refuses everything but USER and PASS until login, then resolves paths
 * against a per-session working folder. MKD, RMD, CWD and LIST act on the shared in-memory Folders
 * set. LIST replies over a data connection that an earlier EPSV must have opened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Alsaren.Tests.Ftp
{
    /// <summary>
    /// Test helper: a small FTP server on 127.0.0.1 with one account and folders kept in memory,
    /// extended passive data connections only. It serves one control connection at a time and
    /// records the commands it was sent.
    /// </summary>
    internal sealed class LoopbackFtpServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; Port reads back the one it chose.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread _thread;
        private readonly string _account;
        private readonly string _password;

        public LoopbackFtpServer(string account, string password)
        {
            _account = account;
            _password = password;
            // The root is always present, so a top-level folder like "/exports" has a parent for
            // MKD.
            Folders.Add("/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public HashSet<string> Folders { get; } = new HashSet<string>();

        public List<string> Commands { get; } = new List<string>();

        public void Dispose()
        {
            // Stopping the listener makes the blocking accept throw, and Serve's catch ends the
            // thread.
            _listener.Stop();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        try
                        {
                            // A client that drops mid-session throws IOException, which ends only
                            // that session; the loop then accepts the next client.
                            Session(client);
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Session(TcpClient client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            var cwd = "/";
            var loggedIn = false;
            TcpListener passive = null;
            writer.WriteLine("220 ready");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var space = line.IndexOf(' ');
                // "MKD /exports/Test" splits into verb "MKD" and arg "/exports/Test"; a bare "PWD"
                // gets an empty arg.
                var verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                var arg = space < 0 ? string.Empty : line.Substring(space + 1);
                // The password is never recorded, and TrimEnd removes the trailing space, so an
                // argument-less command is stored as just "PWD".
                lock (Commands) Commands.Add(verb + (verb == "PASS" ? string.Empty : " " + arg).TrimEnd());
                if (!loggedIn && verb != "USER" && verb != "PASS")
                {
                    writer.WriteLine("530 not logged in");
                    continue;
                }
                var path = Resolve(cwd, arg);
                switch (verb)
                {
                    case "USER": writer.WriteLine(arg == _account ? "331 password" : "530 unknown user"); break;
                    case "PASS":
                        // A wrong password also clears an earlier login.
                        loggedIn = arg == _password;
                        writer.WriteLine(loggedIn ? "230 logged in" : "530 wrong password");
                        break;
                    case "PWD": writer.WriteLine("257 \"" + cwd + "\""); break;
                    case "CWD":
                        if (Folders.Contains(path)) { cwd = path; writer.WriteLine("250 ok"); }
                        else writer.WriteLine("550 no such folder");
                        break;
                    case "MKD":
                        // Creation needs an existing parent and no folder already at that path.
                        if (Folders.Contains(Parent(path)) && !Folders.Contains(path)) { Folders.Add(path); writer.WriteLine("257 \"" + path + "\" created"); }
                        else writer.WriteLine("550 cannot create");
                        break;
                    case "RMD":
                        // The root and any folder with children cannot be removed.
                        if (path != "/" && Folders.Contains(path) && !Children(path).Any()) { Folders.Remove(path); writer.WriteLine("250 removed"); }
                        else writer.WriteLine("550 cannot remove");
                        break;
                    case "TYPE": writer.WriteLine("200 type set"); break;
                    case "EPSV":
                        passive?.Stop();
                        // Each EPSV replaces any earlier passive listener with a new one on a
                        // fresh port.
                        passive = new TcpListener(IPAddress.Loopback, 0);
                        passive.Start();
                        writer.WriteLine("229 Entering Extended Passive Mode (|||" + ((IPEndPoint)passive.LocalEndpoint).Port + "|)");
                        break;
                    case "LIST":
                        // One Unix-style directory line per direct child, holding only its last
                        // name segment.
                        var bytes = Encoding.ASCII.GetBytes(string.Concat(Children(path).Select(x => "drwxr-xr-x 1 ftp ftp 0 Jan 01 00:00 " + Name(x) + "\r\n")));
                        writer.WriteLine("150 opening data connection");
                        using (var data = passive.AcceptTcpClient())
                        {
                            data.GetStream().Write(bytes, 0, bytes.Length);
                        }
                        // The data listener is closed after one transfer, so each LIST needs its
                        // own EPSV.
                        passive.Stop();
                        writer.WriteLine("226 transfer complete");
                        break;
                    case "QUIT": writer.WriteLine("221 bye"); return;
                    default: writer.WriteLine("502 not implemented"); break;
                }
            }
        }

        private IEnumerable<string> Children(string folder)
        {
            // Copied to a list so that callers get a snapshot of the shared set.
            return Folders.Where(x => x != "/" && Parent(x) == folder).ToList();
        }

        private static string Resolve(string cwd, string arg)
        {
            var path = arg.StartsWith("/") ? arg : cwd.TrimEnd('/') + "/" + arg;
            // Splitting drops empty segments, so cwd "/exports" with arg "Test/" gives
            // "/exports/Test", and an empty arg gives the working folder itself.
            return "/" + string.Join("/", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private static string Parent(string path)
        {
            var slash = path.LastIndexOf('/');
            // "/exports/Test" gives "/exports"; "/exports" has its slash at index 0 and gives "/".
            return slash <= 0 ? "/" : path.Substring(0, slash);
        }

        private static string Name(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }
    }
}
