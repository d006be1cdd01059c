/*
 * Keeps a stored list of static network settings, one entry per adapter and matched by MAC
 * address, in an INI-style file whose path comes from the PathManager setting. The constructor
 * reads the single Network/NetworkInfo value and splits it on ';' into entries.
 * SynchronizeNiConfigInfos then applies stored settings to the adapters at startup, or records
 * adapters that are already static. NetworkInterfaceConfigInfoChanged keeps the list current as an
 * adapter's settings change. After loading, each change to the list rewrites the whole file from
 * memory through UpdateNetworkInfoParameter, so the in-memory list decides what the file holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    /// <summary>
    /// 设备存储网卡静态配置信息的类
    /// </summary>
    internal class NetworkConfigInfo
    {
        #region Field

        /// <summary>
        /// Static settings held in memory, matched to adapters by MAC. The list is filled from the
        /// file on construction and written back whole after each later change.
        /// </summary>
        private readonly IList<NIConfigInfo> _niConfigInfos;
        /// <summary>
        /// Path of the file used for both reading and writing. It is resolved once, in the
        /// constructor.
        /// </summary>
        private readonly string _networConfigInfoPath;

        /// <summary>
        /// All entries live under this one section and key. Loading and rewriting use the same
        /// pair, so changing either name orphans entries already stored in the file.
        /// </summary>
        private const string SectionName = "Network";
        private const string ParameterKey = "NetworkInfo";

        #endregion

        #region Constructor

        /// <summary>
        /// 构造NetworkConfigInfo
        /// </summary>
        public NetworkConfigInfo()
        {
            // The path comes from configuration, with a fixed default. The file need not exist: a
            // missing file leaves the list empty, and the first write creates it.
            _networConfigInfoPath = ResourceManager.GetValue<string>("PathManager", ParameterKey, @"d:\NetworkInfo.ini");
            _niConfigInfos = new List<NIConfigInfo>();

            // The list must exist before loading, because loading appends to it.
            LoadNetworkInfFromIni();
        }       
     
        #endregion

        #region Method

        private void LoadNetworkInfFromIni()
        {
            // A missing file is not treated as an error. The list stays empty and nothing is
            // logged.
            if (File.Exists(_networConfigInfoPath))
            {
                try
                {
                    using (FileStream stream = new FileStream(_networConfigInfoPath, FileMode.Open))
                    {
                        ParameterMetaLoader parameterMetaLoader = new ParameterMetaLoader();

                        //从Section需要从特定的文件中获取,Section的每一个项应该包含Key-Value,Key可以从外部配置中获取,同时将得到的值转化为特定的数据类型
                        List<ParamDefaultValueSection> listParamSections = parameterMetaLoader.LoadDefaultValues(stream);

                        if (listParamSections != null)
                        {
                            foreach (ParamDefaultValueSection paramSection in listParamSections)
                            {
                                // Only a non-null value ends the search through the break below. A
                                // matching section without a usable value lets later sections with
                                // the same name still be checked.
                                if (paramSection.Name == SectionName)
                                {                                 
                                    var configInfo = paramSection.Parameters.FirstOrDefault(x => x.Key == ParameterKey);
                                    
                                    if (configInfo.Value != null)
                                    {
                                        string configInfoStr = configInfo.Value;
                                        // An empty value adds no entries but still stops the
                                        // search.
                                        if (!string.IsNullOrEmpty(configInfoStr))
                                        {
                                            // Entries are split on ';', the same separator
                                            // UpdateNetworkInfoParameter joins with. An entry's
                                            // text form must therefore never contain ';'. For
                                            // example, the value "A;B" becomes two entries, built
                                            // from "A" and "B".
                                            string[] configInfos = configInfoStr.Split(';');
                                            foreach (string configInfoStrItem in configInfos)
                                            {
                                                _niConfigInfos.Add(new NIConfigInfo(configInfoStrItem));
                                            }                                           
                                        }
                                        break;
                                    }                                    
                                }
                            }
                        }
                       
                    }
                }
                catch (Exception exception)
                {
                    // Any read or parse failure is only logged. Entries added before the failure
                    // stay in the list, and the object remains usable.
                    Logger.WriteLineError("LoadNetworkInfFromIni failed. Ex:{0}", exception.Message);
                }
            }
        }

        /// <summary>
        /// 同步网卡的配置信息
        /// </summary>
        /// <param name="networkInterfaceInfos"></param>
        internal void SynchronizeNiConfigInfos(IEnumerable<NetworkInterfaceInfo> networkInterfaceInfos)
        {
            // For each adapter, a stored entry with the same MAC is applied to that adapter. An
            // adapter with no entry is recorded only if DHCP is off, so DHCP adapters never gain
            // entries here. One exception ends the whole loop, and the remaining adapters are left
            // unsynchronized.
            try
            {
                foreach (NetworkInterfaceInfo niInfo in networkInterfaceInfos)
                {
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
            catch (Exception exception)
            {
                Logger.WriteLineError(@"Synchronize network interface config Infos exception :{0}", exception);
            }                       
        }
       
        /// <summary>
        /// 当网卡的Config信息发生变化的时候调用此方法
        /// </summary>
        /// <param name="networkInterfaceInfo"></param>
        internal void NetworkInterfaceConfigInfoChanged(NetworkInterfaceInfo networkInterfaceInfo)
        {
            try
            {
                // Keeps one adapter's stored entry in line with its new settings. Switching to
                // DHCP drops the entry, and a static change overwrites the IP, mask and gateway.
                // The file is rewritten in both cases.
                var niConfigInfo = _niConfigInfos.FirstOrDefault(x => x.MacAddress == networkInterfaceInfo.MacAddress);
                if (niConfigInfo != null)
                {                    
                    if (networkInterfaceInfo.EnableDhcp.Value)
                    {
                        _niConfigInfos.Remove(niConfigInfo);
                    }
                    else
                    {
                        niConfigInfo.IpAddress = networkInterfaceInfo.IpAddress.Value;
                        niConfigInfo.Mask = networkInterfaceInfo.SubnetMask.Value;
                        niConfigInfo.Getway = networkInterfaceInfo.GateWay.Value;                        
                    }
                    UpdateNetworkInfoParameter();                    
                }
                else
                {
                    // An adapter with no entry is recorded only when it is static. A DHCP adapter
                    // with no entry needs no change, so the file is left untouched.
                    if (!networkInterfaceInfo.EnableDhcp.Value)
                    {
                        AddNiConfigInfo(networkInterfaceInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("Network interface config info changed exception :{0}", exception);
            }            
        }

        private void AddNiConfigInfo(NetworkInterfaceInfo niInfo)
        {            
            // Takes a snapshot of the adapter's current address, mask and gateway and saves it at
            // once, so each call causes a full rewrite of the file.
            string ipAddress = niInfo.IpAddress.Value;
            string mask = niInfo.SubnetMask.Value;
            string getway = niInfo.GateWay.Value;
            _niConfigInfos.Add(new NIConfigInfo(niInfo.MacAddress, ipAddress, mask, getway));
            UpdateNetworkInfoParameter();
        }

        private void UpdateNetworkInfoParameter()
        {
            // Entries are joined with ';' only between items. For example, entries A and B give
            // "A;B". An empty list gives an empty value, which loads back as no entries.
            StringBuilder stringBuilder = new StringBuilder();
            foreach (NIConfigInfo configInfo in _niConfigInfos)
            {
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(';');
                }                
                stringBuilder.Append(configInfo.ToString());
            }

            List<ParamDefaultValueSection> sections = new List<ParamDefaultValueSection>();
            ParamDefaultValueSection paramCategory = new ParamDefaultValueSection(SectionName);
            paramCategory.AddParam(ParameterKey, stringBuilder.ToString());
            sections.Add(paramCategory);

            // FileMode.Create truncates an existing file, so the written section replaces all old
            // content. WriteThrough asks the OS to write through its cache. A failure here is not
            // caught locally and reaches the caller's try block.
            using (FileStream stream = new FileStream(_networConfigInfoPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite, 65536, FileOptions.WriteThrough))
            {
                WriteToStream(sections, stream);
            }

            
        }

        private void WriteToStream(List<ParamDefaultValueSection> sections, Stream stream)
        {
            // Each section is written as a bracketed header, then indented "Key = Value" lines,
            // then a spacer line. For example: [Network], then "  NetworkInfo = A;B". Disposing
            // the writer flushes its buffer before the file is closed.
            using (StreamWriter writer = new StreamWriter(stream))
            {
                foreach (ParamDefaultValueSection paramSection in sections)
                {
                    writer.WriteLine("[{0}]", paramSection.Name);
                    foreach (var pair in paramSection.Parameters)
                    {
                        writer.WriteLine("  {0} = {1}", pair.Key, pair.Value);
                    }
                    writer.WriteLine("  ");
                }
            }
        }

        #endregion
    }    

}
