using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using vCloud.Server;

namespace vCloud.Windows.Tests.Common
{
    /// <summary>
    /// The cloud server stand-in (stubs/vCloud.Server) on a free loopback port, over a new data folder holding the
    /// accounts, terminals and records given; Dispose stops it and deletes the folder.
    /// </summary>
    internal sealed class CloudServerRun : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "vcloud-server-" + Guid.NewGuid().ToString("N"));

        public CloudServer Server { get; }

        public CloudServerRun(IEnumerable<Account> accounts = null, IEnumerable<Terminal> terminals = null, IEnumerable<Record> records = null)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, "accounts.json"), JsonConvert.SerializeObject(accounts ?? new Account[0]));
            File.WriteAllText(Path.Combine(Folder, "terminals.json"), JsonConvert.SerializeObject(terminals ?? new Terminal[0]));
            File.WriteAllText(Path.Combine(Folder, "records.json"), JsonConvert.SerializeObject(records ?? new Record[0]));
            Server = new CloudServer(Folder, "127.0.0.1", 0);
            Server.Start();
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
