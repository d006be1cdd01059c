/*
 * Describes a printer's extra settings (model, driver, image zoom, print-area and orientation
 * adjustments, paper types and registry entries) loaded from an XML element. ToObject creates an
 * instance with constructor defaults, and Initailize overwrites them from the element's attributes
 * and child sections. Each child entry is handed to PrintAreaAdjustFactor,
 * PrinterOrientationAdjustFactor, SupportPaperType or PrinterRegistry, and entries those classes
 * flag as failed are dropped, so the defaults or the other entries stay in force. DeepCopy builds
 * a new instance, rebuilding the orientation, registry and paper-type lists item by item.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Xml;
using Alsaren.Models.Base.Persistence;
using Alsaren.Services.StorageVolumeService.Devices;

namespace Alsaren.Services.StorageVolumeService
{
    public class PrinterAdditionalInformation : ISerializableData
    {
        #region Members
        public static readonly string TypeName = "PrinterAddtionalInformation";

        #endregion 

        #region Properties

        public string Model { get; set; }

        /// <summary>
        /// 是否支持网络打印机
        /// </summary>
        public bool SupportNetworkPrinter { get; private set; }

        /// <summary>
        /// 支持的打印机驱动类型
        /// </summary>
        public string DriverName { get; set; }


        public string PaperTypeHints { get; set; }


        public bool IsDebugPrinter { get; set; }

        /// <summary>
        /// 当前打印机是否需要缩放打印数据
        /// </summary>
        public bool NeedPrintImageRender { get; set; }

        /// <summary>
        /// 打印目标放缩缩放的倍数
        /// </summary>
        public int ImageZoomFactor { get; set; }

        public bool IsReStartSpoolerService { get; set; }
        /// <summary>
        /// 默认打印机纸张规格
        /// </summary>
        public PrinterPaperSize DefaultPrinterPaperSize { get; set; }

        /// <summary>
        /// 默认打印机纸张方向
        /// </summary>
        public PageOrientation DefaultPageOrientation { get; set; }

        /// <summary>
        /// 默认纸张类型
        /// </summary>
        public SupportPaperType DefaultSupportPaperType { get; set; }

        /// <summary>
        /// 打印区域缩放比例
        /// </summary>
        public PrintAreaAdjustFactor PrintAreaAdjustFactor { get; private set; }

        /// <summary>
        /// 根据纸张规格、显示分辨率，决定纸张是横版还是竖版显示，并根据打印机驱动类型进行相应调整
        /// </summary>
        public IList<PrinterOrientationAdjustFactor> PrinterOrientationAdjustFactor { get; private set; }

        /// <summary>
        /// 注册表修改功能，deamon执行权限下可设置任意 RegistryKey，但一般禁止修改全局配置（HKEY_LOCAL_MACHINE）
        /// </summary>
        public IList<PrinterRegistry> RegistryInfomation { get; private set; }

        /// <summary>
        /// 忽略打印机规格
        /// </summary>
        public IList<string> IgnorePageSizes { get; private set; }

        /// <summary>
        /// 打印机支持纸张规格
        /// </summary>
        public IList<PrinterPaperSize> SupportPaperSizes { get; private set; }

        /// <summary>
        /// 打印机支持的纸张方向
        /// </summary>
        public IList<PageOrientation> SupportPagerOrientations { get; private set; }

        /// <summary>
        /// 打印机支持的纸张类型
        /// </summary>
        public IList<SupportPaperType> SupportPaperType { get; private set; }

        string ISerializableData.TypeName
        {
            get { return TypeName; }
        }
        #endregion

        #region Functions

        public XmlElement Serialize(XmlDocument xmlDoc)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defaults used when the XML omits a value: image rendering on, zoom from
        /// Printer.PrintableImageZoomFactor and an identity PrintAreaAdjustFactor. Every list
        /// starts empty, not null.
        /// </summary>
        public PrinterAdditionalInformation()
        {
            IsDebugPrinter = false;
            Model = null;
            DriverName = null;
            SupportNetworkPrinter = false;
            PaperTypeHints = string.Empty;
            NeedPrintImageRender = true;
            SupportPaperSizes = new List<PrinterPaperSize>();
            SupportPagerOrientations = new List<PageOrientation>();
            RegistryInfomation = new List<PrinterRegistry>();
            PrintAreaAdjustFactor = new PrintAreaAdjustFactor();
            IgnorePageSizes = new List<string>();
            PrinterOrientationAdjustFactor = new List<PrinterOrientationAdjustFactor>();
            SupportPaperType = new List<SupportPaperType>();
            ImageZoomFactor = Printer.PrintableImageZoomFactor;
        }

        /// <summary>
        /// Reads the attributes first, then the child sections. IgnorePageSizes is cleared only
        /// when its section is present, orientation factors and paper types are always cleared, and
        /// registry entries are appended to whatever the list already holds. PaperTypeHints, the
        /// Default values and the supported sizes and orientations are not read here.
        /// </summary>
        public void Initailize(XmlElement xmlElement, object context = null)
        {
            IsDebugPrinter = SerializeHelper.ParseAttributeValue(xmlElement, "DebugMode", false);
            Model = SerializeHelper.ParseAttributeValue(xmlElement, "Model", (string)null);
            IsReStartSpoolerService = SerializeHelper.ParseAttributeValue(xmlElement, "IsReStartSpoolerService", false);
            DriverName = SerializeHelper.ParseAttributeValue(xmlElement, "DriverName", (string)null);
            SupportNetworkPrinter = SerializeHelper.ParseAttributeValue(xmlElement, "SupportNetworkPrinter", false);
            NeedPrintImageRender = SerializeHelper.ParseAttributeValue(xmlElement, "NeedPrintImageRender", true);
            ImageZoomFactor = SerializeHelper.ParseAttributeValue(xmlElement, "ImageZoomFactor", Printer.PrintableImageZoomFactor);
            // This section sits outside the try, so an exception here reaches the caller instead
            // of being logged.
            var ignorePageSizes = xmlElement.SelectSingleNode("IgnorePageSizes");
            if (ignorePageSizes != null)
            {
                IgnorePageSizes.Clear();
                var ipsList = ignorePageSizes.SelectNodes("IgnorePageSize");
                if (ipsList != null)
                {
                    foreach (XmlElement element in ipsList)
                    {
                        IgnorePageSizes.Add(element.InnerText);
                    }
                }
            }

            // An exception skips the remaining sections but keeps what was already loaded; only
            // its message is logged.
            try
            {
                var printAreaAdjustFactor = xmlElement.SelectSingleNode("PrintAreaAdjustFactor");
                if (printAreaAdjustFactor != null)
                {
                    var newFactor = new PrintAreaAdjustFactor(printAreaAdjustFactor as XmlElement);
                    // A failed parse keeps the current factor, which after construction is the
                    // identity default.
                    if (!newFactor.IsParsedFailed)
                        PrintAreaAdjustFactor = newFactor;
                }

                PrinterOrientationAdjustFactor.Clear();
                var orientationAdjustFactors = xmlElement.SelectSingleNode("PrinterOrientationAdjustFactors");
                if (orientationAdjustFactors != null)
                {
                    var factorList = orientationAdjustFactors.SelectNodes("PrinterOrientationAdjustFactor");
                    if (factorList != null)
                    {
                        foreach (XmlElement aFactorElement in factorList)
                        {
                            var aFactor = new PrinterOrientationAdjustFactor(aFactorElement);
                            // Entries with a missing child or an unparsable value are skipped, and
                            // the rest are kept.
                            if (!aFactor.IsParsedFailed)
                            {
                                PrinterOrientationAdjustFactor.Add(aFactor);
                            }
                        }
                    }
                }

                SupportPaperType.Clear();
                var supportPaperTypes = xmlElement.SelectSingleNode("SupportPaperTypes");
                if (supportPaperTypes != null)
                {
                    var paperTypeList = supportPaperTypes.SelectNodes("SupportPaperType");
                    if (paperTypeList != null)
                    {
                        foreach (XmlElement aPaperTypeElement in paperTypeList)
                        {
                            // Paper types carry no failure flag, so an entry lacking PaperTypeId
                            // or PaperTypeName is still added, with both values null.
                            var aPaperType = new SupportPaperType(aPaperTypeElement);
                            SupportPaperType.Add(aPaperType);
                        }
                    }
                }

                var registryInfo = xmlElement.SelectSingleNode("RegistryInfos");
                if (registryInfo != null)
                {
                    // Registry entries come from UINotifyRegistryInfo elements inside
                    // RegistryInfos; failed ones are left out.
                    var registryList = registryInfo.SelectNodes("UINotifyRegistryInfo");
                    if (registryList != null)
                    {
                        foreach (XmlElement aRegEle in registryList)
                        {
                            var aRegistry = new PrinterRegistry(aRegEle);
                            if (!aRegistry.IsParsedFailed)
                            {
                                RegistryInfomation.Add(aRegistry);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Infrastructure.Logger.WriteLineError("PrinterAdditionInformation error {0}", ex.Message);
            }
        }

        /// <summary>
        /// Returns null for a null element; context is not passed on to Initailize.
        /// </summary>
        public static PrinterAdditionalInformation ToObject(object context, XmlElement xmlElement)
        {
            if (xmlElement != null)
            {
                var gp = new PrinterAdditionalInformation();
                gp.Initailize(xmlElement);
                return gp;
            }
            return null;
        }

        public static PrinterAdditionalInformation DeepCopy(PrinterAdditionalInformation source)
        {
            // Scalars are copied. PrintAreaAdjustFactor and IgnorePageSizes are assigned by
            // reference, so the copy shares that object and that list with the source.
            // DefaultPrinterPaperSize, DefaultPageOrientation, DefaultSupportPaperType,
            // SupportPaperSizes and SupportPagerOrientations keep the constructor's values in the
            // copy.
            var newObject = new PrinterAdditionalInformation
            {
                IsDebugPrinter = source.IsDebugPrinter,
                DriverName = source.DriverName,
                Model = source.Model,
                SupportNetworkPrinter = source.SupportNetworkPrinter,
                PaperTypeHints = source.PaperTypeHints,
                PrintAreaAdjustFactor = source.PrintAreaAdjustFactor,
                IgnorePageSizes = source.IgnorePageSizes,
                NeedPrintImageRender = source.NeedPrintImageRender,
                ImageZoomFactor = source.ImageZoomFactor,
                IsReStartSpoolerService = source.IsReStartSpoolerService
            };

            foreach (var factor in source.PrinterOrientationAdjustFactor)
            {
                // A null element leaves IsParsedFailed false, so each rebuilt factor counts as
                // valid; the initializer then sets its three values.
                newObject.PrinterOrientationAdjustFactor.Add(
                    new PrinterOrientationAdjustFactor(null)
                    {
                        PageSizeKey = factor.PageSizeKey,
                        AutoOrientation = factor.AutoOrientation,
                        NeedReverseOrientation = factor.NeedReverseOrientation
                    });
            }

            foreach (var registry in source.RegistryInfomation)
            {
                // Unlike the orientation factors, IsParsedFailed is copied explicitly here.
                newObject.RegistryInfomation.Add(new PrinterRegistry(null)
                {
                    RegistryKeyName = registry.RegistryKeyName,
                    SubKeyName = registry.SubKeyName,
                    Value = registry.Value,
                    ValueType = registry.ValueType,
                    IsParsedFailed = registry.IsParsedFailed
                });
            }

            foreach (var paperType in source.SupportPaperType)
            {
                // Each paper type is rebuilt from its id and name alone.
                newObject.SupportPaperType.Add(new SupportPaperType(null)
                {
                    PaperTypeId = paperType.PaperTypeId,
                    PaperTypeName = paperType.PaperTypeName
                });
            }
            return newObject;
        }

        #endregion 
    }
}
