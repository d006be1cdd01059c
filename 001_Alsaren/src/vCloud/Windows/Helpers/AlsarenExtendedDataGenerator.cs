/*
 * Turns a DICOM dataset into a VidExtendedData whose values are keyed by each element's group and
 * element written as hex. Generate loads an optional list of allowed tags once into static state,
 * then walks the dataset and fills the dictionary. Sequences are walked recursively, so elements
 * inside nested items are flattened into the same dictionary as top-level ones. AddVidValue
 * decides what is kept: the first value seen for a tag wins, and when an allowed-tag list is
 * present, tags outside it are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dicom;
using Newtonsoft.Json;
using Alsaren.vCloud.Common.Vid2;

namespace vCloud.Windows.Helpers
{
    internal class AlsarenExtendedDataGenerator
    {
        /// <summary>
        /// Static allowed-tag list shared by all calls. It stays null while UploadVidTags.conf is
        /// missing or empty, so the file is checked again on every Generate call until it yields
        /// content. If the JSON holds an empty array, the list is empty and, as with null, no
        /// filtering takes place.
        /// </summary>
        private static List<VidTag> uploadVidTags;
        public static VidExtendedData Generate(DicomDataset dataSet)
        {
            var dics = new Dictionary<VidTag, IVidValue>();
            if (uploadVidTags == null)
            {
                var configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UploadVidTags.conf");
                if (File.Exists(configFile))
                {
                    var fileContent = File.ReadAllText(configFile);
                    if (!string.IsNullOrEmpty(fileContent))
                    {
                        uploadVidTags = JsonConvert.DeserializeObject<List<VidTag>>(fileContent);
                    }
                }
            }

            var extendedData = new VidExtendedData(dics);
            AddDicomItem(dics, dataSet);
            return extendedData;
        }

        /// <summary>
        /// Duplicates are detected by comparing Group and Element with a linear scan, not by
        /// dictionary key lookup. A second value for the same tag is dropped without error. With no
        /// allowed list, or an empty one, every tag is accepted; otherwise only tags that match an
        /// entry in the list are added.
        /// </summary>
        private static void AddVidValue(Dictionary<VidTag, IVidValue> dic, VidTag vidTag, IVidValue vidValue)
        {
            // 避免因为配置文件里面同一个Tag出现两次导致VidDictionary 的 写入出现异常。
            if (dic.Keys.FirstOrDefault(v => v.Group == vidTag.Group && v.Element == vidTag.Element) == null)
            {
                if (uploadVidTags?.Count > 0)
                {
                    if (uploadVidTags.FirstOrDefault(v => v.Group == vidTag.Group && v.Element == vidTag.Element) != null)
                    {
                        dic.Add(vidTag, vidValue);
                    }
                }
                else
                {
                    dic.Add(vidTag, vidValue);
                }
            }
        }

        private static void AddDicomItem(Dictionary<VidTag, IVidValue> dic, DicomDataset dataSet)
        {
            foreach (var item in dataSet)
            {
                // Group and element are written as four lowercase hex digits and then uppercased.
                // For example, group 0x7fe0 becomes "7FE0" and element 0x0010 becomes "0010". Tags
                // are compared with the allowed list in this form.
                var tag = new VidTag($"{item.Tag.Group:x4}".ToUpper(), $"{item.Tag.Element:x4}".ToUpper());
                // The type tests run in order, and the first match adds its value and continues to
                // the next item. Elements that match none of the types here, such as float-valued
                // ones, are skipped without a value being added.
                var stringElement = item as DicomStringElement;
                if (stringElement != null)
                {
                    AddVidValue(dic, tag, new VidStringValueElement(stringElement.Get<string>()));
                    continue;
                }

                var ushortElement = item as DicomValueElement<ushort>;
                if (ushortElement != null)
                {
                    AddVidValue(dic, tag, new VidUshortValueElement(ushortElement.Get<ushort>()));
                    continue;
                }

                var shortElement = item as DicomValueElement<short>;
                if (shortElement != null)
                {
                    AddVidValue(dic, tag, new VidShortValueElement(shortElement.Get<short>()));
                    continue;
                }

                var longElement = item as DicomValueElement<long>;
                if (longElement != null)
                {
                    AddVidValue(dic, tag, new VidLongValueElement(longElement.Get<long>()));
                    continue;
                }

                var ulongElement = item as DicomValueElement<ulong>;
                if (ulongElement != null)
                {
                    AddVidValue(dic, tag, new VidUlongValueElement(ulongElement.Get<ulong>()));
                    continue;
                }

                var doubleElement = item as DicomValueElement<double>;
                if (doubleElement != null)
                {
                    AddVidValue(dic, tag, new VidDoubleValueElement(doubleElement.Get<double>()));
                    continue;
                }

                var intElement = item as DicomValueElement<int>;
                if (intElement != null)
                {
                    AddVidValue(dic, tag, new VidIntegerValueElement(intElement.Get<int>()));
                    continue;
                }

                var uintElement = item as DicomValueElement<uint>;
                if (uintElement != null)
                {
                    AddVidValue(dic, tag, new VidUintValueElement(uintElement.Get<uint>()));
                    continue;
                }

                var byteElement = item as DicomValueElement<byte>;
                if (byteElement != null)
                {
                    AddVidValue(dic, tag, new VidByteValueElement(byteElement.Get<byte>()));
                    continue;
                }

                var sequenceElement = item as DicomSequence;
                if (sequenceElement != null)
                {
                    // The sequence tag itself gets no entry; only its items' elements do. Because
                    // the first value for a tag wins, a tag that repeats across items keeps the
                    // value from the earliest item visited.
                    foreach (var childSeqItem in sequenceElement.Items)
                    {
                        AddDicomItem(dic, childSeqItem);
                    }
                }
            }
        }
    }
}
