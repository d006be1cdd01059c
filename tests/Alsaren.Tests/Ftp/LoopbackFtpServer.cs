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
    /// Test helper: a small FTP server on 127.0.0.1 with one account, folders and files kept in
    /// memory, passive data connections only. It serves one control connection at a time and
    /// records the commands it was sent.
    /// </summary>
    internal sealed class LoopbackFtpServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Thread _thread;
        private readonly string _account;
        private readonly string _password;

        public LoopbackFtpServer(string account, string password)
        {
            _account = account;
            _password = password;
            Folders.Add("/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public HashSet<string> Folders { get; } = new HashSet<string>();

        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        public List<string> Commands { get; } = new List<string>();

        public void Dispose()
        {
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
                var verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                var arg = space < 0 ? string.Empty : line.Substring(space + 1);
                lock (Commands) Commands.Add(verb + (verb == "PASS" ? string.Empty : " " + arg).TrimEnd());
                if (!loggedIn && verb != "USER" && verb != "PASS" && verb != "QUIT" && verb != "FEAT" && verb != "AUTH")
                {
                    writer.WriteLine("530 not logged in");
                    continue;
                }
                var path = Resolve(cwd, arg);
                switch (verb)
                {
                    case "USER": writer.WriteLine(arg == _account ? "331 password" : "530 unknown user"); break;
                    case "PASS":
                        loggedIn = arg == _password;
                        writer.WriteLine(loggedIn ? "230 logged in" : "530 wrong password");
                        break;
                    case "PWD": writer.WriteLine("257 \"" + cwd + "\""); break;
                    case "CWD":
                        if (Folders.Contains(path)) { cwd = path; writer.WriteLine("250 ok"); }
                        else writer.WriteLine("550 no such folder");
                        break;
                    case "MKD":
                        if (Folders.Contains(Parent(path)) && !Folders.Contains(path)) { Folders.Add(path); writer.WriteLine("257 \"" + path + "\" created"); }
                        else writer.WriteLine("550 cannot create");
                        break;
                    case "RMD":
                        if (path != "/" && Folders.Contains(path) && !Children(path).Any()) { Folders.Remove(path); writer.WriteLine("250 removed"); }
                        else writer.WriteLine("550 cannot remove");
                        break;
                    case "DELE":
                        writer.WriteLine(Files.Remove(path) ? "250 deleted" : "550 no such file");
                        break;
                    case "SIZE":
                        writer.WriteLine(Files.ContainsKey(path) ? "213 " + Files[path].Length : "550 no such file");
                        break;
                    case "TYPE": writer.WriteLine("200 type set"); break;
                    case "NOOP": writer.WriteLine("200 ok"); break;
                    case "EPSV":
                    case "PASV":
                        passive?.Stop();
                        passive = new TcpListener(IPAddress.Loopback, 0);
                        passive.Start();
                        var port = ((IPEndPoint)passive.LocalEndpoint).Port;
                        writer.WriteLine(verb == "EPSV"
                            ? "229 Entering Extended Passive Mode (|||" + port + "|)"
                            : "227 Entering Passive Mode (127,0,0,1," + (port >> 8) + "," + (port & 255) + ")");
                        break;
                    case "LIST":
                    case "NLST":
                        var folder = arg.StartsWith("-") || arg.Length == 0 ? cwd : path;
                        Transfer(writer, passive, data =>
                        {
                            var listing = string.Concat(Children(folder).Select(x => verb == "NLST" ? Name(x) + "\r\n"
                                : (Folders.Contains(x) ? "drwxr-xr-x 1 ftp ftp 0 Jan 01 00:00 " : "-rw-r--r-- 1 ftp ftp " + Files[x].Length + " Jan 01 00:00 ") + Name(x) + "\r\n"));
                            var bytes = Encoding.ASCII.GetBytes(listing);
                            data.Write(bytes, 0, bytes.Length);
                        });
                        break;
                    case "STOR":
                        if (!Folders.Contains(Parent(path))) { writer.WriteLine("553 no such folder"); break; }
                        Transfer(writer, passive, data =>
                        {
                            var content = new MemoryStream();
                            data.CopyTo(content);
                            Files[path] = content.ToArray();
                        });
                        break;
                    case "RETR":
                        if (!Files.ContainsKey(path)) { writer.WriteLine("550 no such file"); break; }
                        Transfer(writer, passive, data => data.Write(Files[path], 0, Files[path].Length));
                        break;
                    case "QUIT": writer.WriteLine("221 bye"); return;
                    default: writer.WriteLine("502 not implemented"); break;
                }
            }
        }

        private static void Transfer(StreamWriter writer, TcpListener passive, Action<NetworkStream> work)
        {
            if (passive == null)
            {
                writer.WriteLine("425 use PASV or EPSV first");
                return;
            }
            writer.WriteLine("150 opening data connection");
            using (var data = passive.AcceptTcpClient())
            {
                work(data.GetStream());
            }
            passive.Stop();
            writer.WriteLine("226 transfer complete");
        }

        private IEnumerable<string> Children(string folder)
        {
            return Folders.Where(x => x != "/" && Parent(x) == folder).Concat(Files.Keys.Where(x => Parent(x) == folder)).ToList();
        }

        private static string Resolve(string cwd, string arg)
        {
            var path = arg.StartsWith("/") ? arg : cwd.TrimEnd('/') + "/" + arg;
            var parts = new List<string>();
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); }
                else if (part != ".") parts.Add(part);
            }
            return "/" + string.Join("/", parts);
        }

        private static string Parent(string path)
        {
            var slash = path.LastIndexOf('/');
            return slash <= 0 ? "/" : path.Substring(0, slash);
        }

        private static string Name(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }
    }
}
