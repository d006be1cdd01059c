/*
 * Tracks which probe models are licensed for one dongle. A probe map XML file is loaded once and
 * gives every known probe, keyed by its ttCode. ReloadProbes then reads the licence file and keeps
 * only the map entries whose codes it lists, and only when the file's DongleId matches the
 * product's. SaveProbeFeatures writes the current EnabledProbes back to the same file, or deletes
 * the file when no probes are enabled. Encode and Decode pack a probe code into two bytes and look
 * it up again in the map, so Decode needs ReloadProbes to have run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Services.SystemServices.Licensing
{
    internal class ProbeLicenseManager
    {
        /// <summary>
        /// Every probe from the probe map, keyed by ttCode. LoadProbeIdMap fills it once, and it is
        /// the only source of ProbeLowInfo objects for EnabledProbes and Decode.
        /// </summary>
        private readonly NamedList<ushort, ProbeLowInfo> _probeIdMap;

        /// <summary>
        /// Probes licensed for the current dongle, drawn from _probeIdMap with no repeated codes.
        /// Each ReloadProbes call clears and rebuilds it, and SaveProbeFeatures writes it out.
        /// </summary>
        public NamedList<ushort, ProbeLowInfo> EnabledProbes { get; private set; }

        public ProbeLicenseManager()
        {
            _probeIdMap = new NamedList<ushort, ProbeLowInfo>();
            EnabledProbes = new NamedList<ushort, ProbeLowInfo>();
        }

        /// <summary>
        /// Set before the map file is read, so a map that fails to load is not retried on later
        /// reloads.
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// Rebuilds EnabledProbes from the licence file. EnabledProbes is cleared before the file
        /// is opened, so any failure leaves it empty instead of holding the previous set. Such
        /// failures include a missing file, bad XML or another dongle's id; errors are logged, not
        /// thrown.
        /// </summary>
        public void ReloadProbes(string productDongleId)
        {
            LoadProbeIdMap();
            EnabledProbes.Clear();
            try
            {
                string path = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "ProbesLicence", @"D:/ProbesLicence.dat"));
                using(Stream stream = ResourceStream.Read(path))
                {
                    //load the xml files
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, loading does not fetch external DTDs or entities named in
                    // the file.
                    doc.XmlResolver = null;
                    doc.Load(stream);
                    XmlElement root = doc.DocumentElement;

                    // A file without DongleId yields an empty string, which matches only an empty
                    // productDongleId. A null productDongleId matches nothing, because
                    // string.Equals compares ordinally and null differs from empty.
                    string dongleId = ParseAttributeValue(root, "DongleId", string.Empty); 
                    if (string.Equals(productDongleId, dongleId))
                    {
                        foreach (XmlElement element in root.SelectNodes("Probe"))
                        {
                            // A missing or unparsable ttCode becomes 0, and LoadProbeLowInfos
                            // never maps code 0, so such entries are skipped. Codes absent from
                            // the map, and repeats of a code already added, are skipped as well.
                            ushort ttCode = ParseAttributeValue(element, "ttCode", (ushort)0);
                            var probeInfo = _probeIdMap.TryGetItem(ttCode);
                            if (probeInfo != null && !EnabledProbes.ContainsKey(probeInfo.ttCode))
                            {
                                EnabledProbes.Add(probeInfo);
                                Logger.ForceWriteLine("");
                            }

                        }
                    }else
                    {
                        Logger.WriteLineError("Invalid probe license file! with dongleid:{0}", dongleId);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to load probe license file. ex:{0}", ex);
            }
        }


        /// <summary>
        /// Writes EnabledProbes as a Probes root with one Probe element per code, tagged with the
        /// dongle id when one is given. For example, codes 5 and 12 for dongle "X" give &lt;Probes
        /// DongleId="X"&gt;&lt;Probe ttCode="5"/&gt;&lt;Probe ttCode="12"/&gt;&lt;/Probes&gt;.
        /// Errors are logged and swallowed.
        /// </summary>
        public bool SaveProbeFeatures(string productDongleId)
        {
            try
            {
                string path = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "ProbesLicence", @"D:/ProbesLicence.dat"));

                if (EnabledProbes.Count > 0)
                {
                    XmlDocument doc = new XmlDocument();
                    //initialize with an empty page
                    doc.LoadXml(@"<?xml version='1.0' encoding='utf-8'?><Probes/>");

                    XmlElement root = doc.DocumentElement;
                    // With no dongle id the attribute is left out. ReloadProbes later reads it
                    // back as empty, so the file then matches only an empty product id.
                    if (!string.IsNullOrEmpty(productDongleId))
                    {
                        root.SetAttribute("DongleId", productDongleId);
                    }
                    foreach (ProbeLowInfo enabledProbe in EnabledProbes)
                    {
                        XmlElement element = doc.CreateElement("Probe");
                        // Invariant culture keeps the number as plain digits that ReloadProbes can
                        // parse back.
                        element.SetAttribute("ttCode", enabledProbe.ttCode.ToString(CultureInfo.InvariantCulture));
                        root.AppendChild(element);
                    }

                    using (Stream writer = ResourceStream.Write(path, out _))
                    {
                        doc.Save(writer);
                    }
                }
                else
                {
                    // An empty licence set is stored as no file at all. ReloadProbes then fails to
                    // open it, logs the error and leaves EnabledProbes empty.
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Failed to load trial license file. ex:{0}", ex);
            }
            return true;
        }

        /// <summary>
        /// Packs the code into two bytes; the high byte keeps only bits 8 to 11, so only 12 bits
        /// survive. For ttCode 0x1A3 the result is {0x01, 0xA3}, and for 0x2345 it is {0x03, 0x45},
        /// which Decode reads back as 0x345. A null probe gives {0, 0}.
        /// </summary>
        public byte[] Encode(ProbeLowInfo probeLowInfo)
        {
            var bs = new byte[2];
            if (probeLowInfo != null)
            {
                ushort probeId = probeLowInfo.ttCode;
                bs[0] = (byte) ((probeId >> 8) & 0xf);
                bs[1] = (byte) (0xFF & probeId);
            }
            else
            {
                bs[0] = bs[1] = 0;
            }
            return bs;
        }

        /// <summary>
        /// Reverses Encode with the same 12-bit mask and returns the map's lookup for that code,
        /// which ReloadProbes treats as null when absent. The map stays empty until ReloadProbes
        /// has run once.
        /// </summary>
        public ProbeLowInfo Decode(byte high, byte low)
        {
            ushort probeId = (ushort) (((high & 0xf) << 8) | low);
            return _probeIdMap.TryGetItem(probeId);
        }

        /// <summary>
        /// Reads every Probe element of a probe map file. An entry needs a non-empty ttTitle and
        /// ttGrpTitle and a non-zero ttCode; entries that fail this or throw while parsing are
        /// logged and skipped. If the file itself fails to load, whatever was gathered so far is
        /// returned, possibly nothing. Duplicate codes are kept here and filtered later by
        /// LoadProbeIdMap.
        /// </summary>
        public static IEnumerable<ProbeLowInfo> LoadProbeLowInfos(string fileName)
        {
            List<ProbeLowInfo> probes = new List<ProbeLowInfo>();
            XmlDocument doc = new XmlDocument();  
            doc.XmlResolver = null;
            try      
            {           
                doc.Load(fileName);           
                var graphParams = doc.DocumentElement.SelectNodes("Probe"); 
                
                foreach (XmlElement element in graphParams)
                {
                    try
                    {
                        string ttTitle = ParseAttributeValue(element, "ttTitle", string.Empty);
                        ushort ttCode = ParseAttributeValue(element, "ttCode", (ushort) 0);
                        string ttGrpTitle = ParseAttributeValue(element, "ttGrpTitle", string.Empty);
                        string ipn = ParseAttributeValue(element, "ipn", string.Empty);
                        string displayName = ParseAttributeValue(element, "display", string.Empty);
                        if (!string.IsNullOrEmpty(ttTitle) && !string.IsNullOrEmpty(ttGrpTitle) && ttCode != 0)
                        {
                            var probeLowInfo = new ProbeLowInfo(ttCode, ttTitle, displayName, ttGrpTitle, ipn);
                            probes.Add(probeLowInfo);
                        }
                        else
                        {
                            Logger.WriteLineError("Probe {0} definition wrong", element.InnerText);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed parse probe from :{0}.ex:{1}", element,ex);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Faild load probe id map from file {0}.ex:{1}", fileName,ex);
            }

            return probes;
        }

        private void LoadProbeIdMap()
        {
            if (_isInitialized)
            {
                return;
            }
            _probeIdMap.Clear();

            _isInitialized = true;
            string path = Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue<string>("PathManager", "ProbeMap", @"..\dev\probeMap.xml"));
            var allProbes = LoadProbeLowInfos(path);
            foreach (var probe in allProbes)
            {
                // Keeps the first entry for each code; later duplicates are logged and dropped.
                if (!_probeIdMap.ContainsKey(probe.ttCode))
                {
                    _probeIdMap.Add(probe);
                }
                else
                {
                    Logger.WriteLineError("Duplicated item ({0},{1}) defined", probe.ttCode, probe.ttTitle);
                }
            }
        }

        /// <summary>
        /// Reads an attribute as T, returning defaultValue when the attribute is missing or
        /// conversion throws. Strings pass through unchanged, and a bool accepts "0" and "1"
        /// besides anything Convert.ChangeType accepts, such as "True". Enums parse by name,
        /// ignoring case, and other types go through Convert.ChangeType, so ttCode="70000"
        /// overflows ushort and yields the default.
        /// </summary>
        private static T ParseAttributeValue<T>(XmlElement element, string id, T defaultValue)
        {
            try
            {
                XmlAttribute xmlAttribute = element.Attributes[id];
                if (xmlAttribute != null)
                {
                    string v = xmlAttribute.Value;
                    Type typeOfT = typeof (T);
                    if (typeOfT == typeof (string))
                    {
                        return (T) (object) v;
                    }
                    if (typeOfT == typeof (bool) && (v == "0" || v == "1"))
                    {
                        return (T) (object) (v != "0");
                    }
                    if (typeOfT.IsEnum)
                    {
                        return (T) Enum.Parse(typeOfT, v, true);
                    }
                    return (T) Convert.ChangeType(v, typeOfT);
                }
            }
            catch (Exception)
            {
            }

            return defaultValue;
        }
    }
}
