/*
 * Keeps static IP settings for each adapter, matched by MAC address, and saves them in an
 * ini-style file as one semicolon-joined value under the "NetworkInfo" key of the "Network"
 * section. The constructor loads the list from the file once. After that the in-memory list is the
 * working copy, and every change to it rewrites the whole file through UpdateNetworkInfoParameter.
 * SynchronizeNiConfigInfos applies stored settings to live interfaces and records static
 * interfaces that are not yet stored. NetworkInterfaceConfigInfoChanged keeps the list in step
 * with later edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Alsaren.IUS.Common.Log;
using Alsaren.Models.Base.ParamMetas;

namespace vCloud.Windows.CartSystem.Network.ManagedNetwork
{
    internal class NetworkConfigInfo
    {
        /// <summary>
        /// Lookups take the first entry whose MacAddress matches, and the file is always
        /// regenerated from this list in its current order.
        /// </summary>
        private readonly IList<NIConfigInfo> _niConfigInfos;
        private readonly string _networConfigInfoPath;
        private const string SectionName = "Network";
        private const string ParameterKey = "NetworkInfo";
        public NetworkConfigInfo()
        {
            _networConfigInfoPath = @"d:\NetworkInfo.ini";
            _niConfigInfos = new List<NIConfigInfo>();
            // The list must exist before loading, because loading appends to it; a missing or
            // unreadable file leaves it empty.
            LoadNetworkInfFromIni();
        }

        /// <summary>
        /// 从ini加载网卡信息
        /// </summary>
        private void LoadNetworkInfFromIni()
        {
            if (File.Exists(_networConfigInfoPath))
            {
                try
                {
                    using (FileStream fileStream = new FileStream(_networConfigInfoPath, FileMode.Open))
                    {
                        var sections = new ParameterMetaLoader().LoadDefaultValues(fileStream);
                        if (sections != null)
                        {
                            foreach (var parameterSection in sections)
                            {
                                if (parameterSection.Name == SectionName)
                                {
                                    // When the key is absent, FirstOrDefault yields a default pair
                                    // whose Value is null, so the search goes on to any later
                                    // section with the same name.
                                    KeyValuePair<string, string> kv = parameterSection.Parameters
                                        .FirstOrDefault(x => x.Key == ParameterKey);
                                    if (kv.Value != null)
                                    {
                                        string networkInfo = kv.Value;
                                        if (string.IsNullOrEmpty(networkInfo))
                                        {
                                            break;
                                        }
                                        // Each segment becomes one entry, mirroring the joining in
                                        // UpdateNetworkInfoParameter: for example, "A;B" yields
                                        // two entries built from "A" and "B". An empty value has
                                        // already ended the search above.
                                        string[] niConfigAry = networkInfo.Split(';');
                                        foreach (var niconfig in niConfigAry)
                                        {
                                            _niConfigInfos.Add(new NIConfigInfo(niconfig));
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A parse or I/O failure is only logged, so construction still completes with
                    // whatever entries were added before the failure.
                    Logger.WriteLineError($"LoadNetworkInfFromIni failed. Ex:{e}");
                }
            }
        }

        /// <summary>
        /// A stored entry with the same MAC is applied to the interface. Without one, an interface
        /// with DHCP off has its current settings stored and the file rewritten, while DHCP
        /// interfaces are left alone. An exception ends the whole loop, so the remaining interfaces
        /// are skipped.
        /// </summary>
        internal void SynchronizeNiConfigInfos(IEnumerable<NetworkInterfaceInfo> networkInterfaceInfos)
        {
            try
            {
                foreach (var niInfo in networkInterfaceInfos)
                {
                    //static 配置信息
                    var niConfigInfo = _niConfigInfos.FirstOrDefault(x => x.MacAddress == niInfo.MacAddress);
                    if (niConfigInfo != null)
                    {
                        niInfo.SychronizeStaticNetworkInterfaceInfo(niConfigInfo);
                    }
                    else
                    {
                        if (!niInfo.EnableDhcp.Value)
                        {
                            AddNiConfigInfo(niInfo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Synchronize network interface config Infos exception :{e}");
            }
        }

        internal void NetworkInterfaceConfigInfoChanged(NetworkInterfaceInfo networkInterfaceInfo)
        {
            try
            {
                NIConfigInfo niConfig = _niConfigInfos.FirstOrDefault(x => x.MacAddress == networkInterfaceInfo.MacAddress);

                if (niConfig != null)
                {
                    // Switching to DHCP drops the stored static entry; otherwise the entry is
                    // overwritten with the interface's current values, and either way the file is
                    // saved.
                    if (networkInterfaceInfo.EnableDhcp.Value)
                    {
                        _niConfigInfos.Remove(niConfig);
                    }
                    else
                    {
                        niConfig.IpAddress = networkInterfaceInfo.IpAddress.Value;
                        niConfig.Mask = networkInterfaceInfo.SubnetMask.Value;
                        niConfig.Getway = networkInterfaceInfo.GateWay.Value;
                        niConfig.PreferredDNSServer = networkInterfaceInfo.PreferredDNSServer.Value;
                        niConfig.StandbyDNSServer = networkInterfaceInfo.StandbyDNSServer.Value;
                    }
                    UpdateNetworkInfoParameter();
                }
                //可以使用静态ip的添加
                else
                {
                    // An unknown interface is added only when it uses static addressing;
                    // AddNiConfigInfo saves on its own.
                    if (!networkInterfaceInfo.EnableDhcp.Value)
                    {
                        AddNiConfigInfo(networkInterfaceInfo);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Network interface config info changed exception :{e}");
            }
        }

        /// <summary>
        /// Exceptions from reading the values or saving propagate to the calling public method,
        /// which logs them.
        /// </summary>
        private void AddNiConfigInfo(NetworkInterfaceInfo niInfo)
        {
            string ipAddress = niInfo.IpAddress.Value;
            string mask = niInfo.SubnetMask.Value;
            string gateWay = niInfo.GateWay.Value;
            string preferredDns = niInfo.PreferredDNSServer.Value;
            string standbyDns = niInfo.StandbyDNSServer.Value;
            _niConfigInfos.Add(new NIConfigInfo(niInfo.MacAddress, ipAddress,
                mask, gateWay, preferredDns, standbyDns));
            UpdateNetworkInfoParameter();
        }

        /// <summary>
        /// Joins each entry's ToString with ';' into one value and overwrites the file with a
        /// single "Network" section, so other sections or keys in the file are not kept. Entries A
        /// and B give "A;B"; an empty list writes an empty value.
        /// </summary>
        private void UpdateNetworkInfoParameter()
        {
            StringBuilder builder = new StringBuilder();

            foreach (var niConfigInfo in _niConfigInfos)
            {
                if (builder.Length > 0)
                {
                    builder.Append(';');
                }
                builder.Append(niConfigInfo.ToString());
            }

            var sections = new List<ParamDefaultValueSection>();
            ParamDefaultValueSection sectionDefault = new ParamDefaultValueSection(SectionName);
            sectionDefault.AddParam(ParameterKey, builder.ToString());
            sections.Add(sectionDefault);
            // FileMode.Create truncates an existing file, and WriteThrough asks the OS to write
            // through its cache so the settings reach disk.
            using (FileStream fileStream = new FileStream(_networConfigInfoPath, FileMode.Create,
                FileAccess.ReadWrite, FileShare.ReadWrite, 0x00010000, FileOptions.WriteThrough))
            {
                WriteToStream(sections, fileStream);
            }
        }

        /// <summary>
        /// Writes each section as a bracketed header, then one indented "key = value" line per
        /// parameter, then a whitespace-only line; disposing the writer flushes the text into the
        /// stream.
        /// </summary>
        private void WriteToStream(List<ParamDefaultValueSection> sections, Stream stream)
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                foreach (ParamDefaultValueSection section in sections)
                {
                    writer.WriteLine("[{0}]", section.Name);
                    foreach (var param in section.Parameters)
                    {
                        writer.WriteLine("  {0} = {1}", param.Key, param.Value);
                    }
                    writer.WriteLine("  ");
                }
            }
        }

    }
}
