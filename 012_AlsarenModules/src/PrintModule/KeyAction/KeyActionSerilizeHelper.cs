/*
 * Keeps three static registries keyed by string: key action builders by Key, and print and store
 * configuration builders by Label. It also turns setting strings into objects and back. A setting
 * string has the form "type|payload". The text before the first '|' picks a registered builder,
 * and that builder parses the rest. Key action strings also pass through SysSettingStringConverter
 * in both directions. When no builder matches, ParseOldConfig maps a fixed list of whole legacy
 * names to actions. Builders must be registered before strings are parsed, or parsing falls back
 * to the legacy names or to the default objects.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Parameters;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.PrintModule.KeyAction
{
    public static class KeyActionSerilizeHelper
    {
        /// <summary>
        /// Always true, so every key action registration is logged at info level through
        /// WriteLineInfoIf.
        /// </summary>
        private const bool InDebug = true;

        /// <summary>
        /// A second builder with the same Key replaces the first, and a warning is logged.
        /// </summary>
        private static readonly IDictionary<string, PressedKeyActionBuilder> Builders =
            new Dictionary<string, PressedKeyActionBuilder>();

        private static readonly IDictionary<string, PrintConfigurationBuilder> PrintConfigurationBuilders =
            new Dictionary<string, PrintConfigurationBuilder>();

        private static readonly IDictionary<string, StoreConfigurationBuilder> StoreConfigurationBuilders =
            new Dictionary<string, StoreConfigurationBuilder>();

        /// <summary>
        ///     注册键功能创建器
        /// </summary>
        /// <param name="provider">创建器</param>
        /// <param name="register">true 注册  false 取消注册</param>
        public static void RegisterKeyActionBuilder(PressedKeyActionBuilder provider, bool register = true)
        {
            // Unregistering removes whatever builder is stored under the provider's Key, even if
            // it is a different object from the one passed in.
            if (register)
            {
                if (Builders != null)
                {
                    if (Builders.ContainsKey(provider.Key))
                        Logger.WriteLineWarning("Screen exporter server aleady has key {0},change it", provider.Key);
                    Builders[provider.Key] = provider;
                    Logger.WriteLineInfoIf(InDebug, string.Format("Register {0} {1}", provider.Key, provider));
                }
            }
            else
            {
                if (Builders != null && Builders.ContainsKey(provider.Key))
                {
                    Builders.Remove(provider.Key);
                }
            }
        }

        /// <summary>
        /// Unlike the key action registry, a null builder is ignored here, both on register and on
        /// unregister.
        /// </summary>
        public static void RegisterStoreConfigurationBuilder(StoreConfigurationBuilder builder, bool register = true)
        {
            if (builder == null)
            {
                return;
            }

            if (register)
            {
                if (StoreConfigurationBuilders.ContainsKey(builder.Label))
                {
                    Logger.WriteLineWarning("StoreConfigurationBuilders aleady has key {0},replace it", builder.Label);
                }

                StoreConfigurationBuilders[builder.Label] = builder;
            }
            else
            {
                if (StoreConfigurationBuilders.ContainsKey(builder.Label))
                {
                    StoreConfigurationBuilders.Remove(builder.Label);
                }
            }
        }

        public static void RegisterPrintConfigurationBuilder(PrintConfigurationBuilder builder, bool register = true)
        {
            if (builder == null)
            {
                return;
            }

            if (register)
            {
                if (PrintConfigurationBuilders.ContainsKey(builder.Label))
                {
                    Logger.WriteLineWarning("PrintConfigurationBuilders aleady has key {0},replace it", builder.Label);
                }
                PrintConfigurationBuilders[builder.Label] = builder;
            }
            else
            {
                if (PrintConfigurationBuilders.ContainsKey(builder.Label))
                {
                    PrintConfigurationBuilders.Remove(builder.Label);
                }
            }
        }


        /// <summary>
        /// Returns null for an unknown type. The parse methods below only call it with a non-empty
        /// type.
        /// </summary>
        public static PressedKeyActionBuilder GetBuilder(string type)
        {
            if (Builders != null && Builders.ContainsKey(type))
            {
                return Builders[type];
            }

            return null;
        }

        public static PrintConfigurationBuilder GetPrintConfigBuilder(string type)
        {
            if (PrintConfigurationBuilders != null && PrintConfigurationBuilders.ContainsKey(type))
            {
                return PrintConfigurationBuilders[type];
            }

            return null;
        }

        public static StoreConfigurationBuilder GetStoreConfigBuilder(string type)
        {
            if (StoreConfigurationBuilders != null && StoreConfigurationBuilders.ContainsKey(type))
            {
                return StoreConfigurationBuilders[type];
            }

            return null;
        }

        /// <summary>
        /// Splits at the first occurrence only. For example, "Store|A|B" gives "Store" and "A|B",
        /// "Print|" gives "Print" and "", "|x" gives "" and "x", and a value with no separator
        /// comes back whole with "". Null or empty input gives two empty strings.
        /// </summary>
        public static void SplitTwoPartUsingChar(string value, char split, out string first, out string second)
        {
            if (string.IsNullOrEmpty(value))
            {
                first = string.Empty;
                second = string.Empty;
            }
            else
            {
                var pos = value.IndexOf(split);
                if (pos >= 0)
                {
                    first = value.Substring(0, pos);
                    // When the separator is the last character, the remaining length is 0, so
                    // second is empty instead of calling Substring.
                    second = value.Length - pos - 1 > 0 ? value.Substring(pos + 1, value.Length - pos - 1) : string.Empty;
                }
                else
                {
                    first = value;
                    second = string.Empty;
                }
            }
        }

        /// <summary>
        /// Matches the whole string against legacy names. An unknown name logs an error and yields
        /// a DoNothingAction.
        /// </summary>
        private static PressKeyAction ParseOldConfig(string value)
        {
            switch (value)
            {
                case "PrintImageToLocal":
                case "PrintImageToNetWork":
                    {
                        // TryGetItem combined with "as" yields null when the item is missing or is
                        // not a StringParameter. Both cases, like an empty printer name, fall
                        // through to DoNothingAction.
                        var selectedPrinter = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.TryGetItem("SelectedPrinter") as StringParameter;

                        if (selectedPrinter != null && !string.IsNullOrEmpty(selectedPrinter.Value))
                        {
                            return new PrintAction(new LocalPrinterProvider().ProviderName, selectedPrinter.Value);
                        }
                        return new DoNothingAction();
                    }
                // The store names form a grid. Image maps to Mpg, Vrd to Vrd and Dicom to Dcm. HDD
                // maps to LocalMachine, USB to USB, and Server to the matching server destination.
                // Every one of them keeps the file on the local machine.
                case "StoreImageToHDD":
                    var action1 = new StoreAction();
                    action1.StoreConfiguration.StoreDestination = StoreDestinationEnum.LocalMachine;
                    action1.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action1.StoreConfiguration.FileFormat = StoreFileFormat.Mpg;
                    return action1;
                case "StoreVrdToHDD":

                    var action2 = new StoreAction();
                    action2.StoreConfiguration.StoreDestination = StoreDestinationEnum.LocalMachine;
                    action2.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action2.StoreConfiguration.FileFormat = StoreFileFormat.Vrd;
                    return action2;

                case "StoreDicomToHDD":
                    var action3 = new StoreAction();
                    action3.StoreConfiguration.StoreDestination = StoreDestinationEnum.LocalMachine;
                    action3.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action3.StoreConfiguration.FileFormat = StoreFileFormat.Dcm;
                    return action3;

                case "StoreImageToUSB":
                    var action4 = new StoreAction();
                    action4.StoreConfiguration.StoreDestination = StoreDestinationEnum.USB;
                    action4.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action4.StoreConfiguration.FileFormat = StoreFileFormat.Mpg;
                    return action4;

                case "StoreVrdToUSB":
                    var action5 = new StoreAction();
                    action5.StoreConfiguration.StoreDestination = StoreDestinationEnum.USB;
                    action5.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action5.StoreConfiguration.FileFormat = StoreFileFormat.Vrd;
                    return action5;

                case "StoreDicomToUSB":
                    var action6 = new StoreAction();
                    action6.StoreConfiguration.StoreDestination = StoreDestinationEnum.USB;
                    action6.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action6.StoreConfiguration.FileFormat = StoreFileFormat.Dcm;
                    return action6;

                case "StoreImageToServer":
                    var action7 = new StoreAction();
                    action7.StoreConfiguration.StoreDestination = StoreDestinationEnum.AlsarenServer;
                    action7.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action7.StoreConfiguration.FileFormat = StoreFileFormat.Mpg;
                    return action7;

                case "StoreVrdToServer":
                    var action8 = new StoreAction();
                    action8.StoreConfiguration.StoreDestination = StoreDestinationEnum.AlsarenServer;
                    action8.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action8.StoreConfiguration.FileFormat = StoreFileFormat.Vrd;
                    return action8;

                case "StoreDicomToServer":
                    var action9 = new StoreAction();
                    action9.StoreConfiguration.StoreDestination = StoreDestinationEnum.AlsarenServer;
                    action9.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action9.StoreConfiguration.FileFormat = StoreFileFormat.Dcm;
                    return action9;

                // The only legacy name that selects the DicomServer destination.
                case "StoreDicomToDicomServer":
                    var action10 = new StoreAction();
                    action10.StoreConfiguration.StoreDestination = StoreDestinationEnum.DicomServer;
                    action10.StoreConfiguration.KeepFileOnLocalMachine = true;
                    action10.StoreConfiguration.FileFormat = StoreFileFormat.Dcm;
                    return action10;

                case "SwitchFreeze":
                    // Needs a builder registered under "FreezeAction", which is called with an
                    // empty payload.
                    return GetBuilder("FreezeAction").Create("");
                default:
                    Logger.WriteLineError("Error parse action ,Use default ");
                    return new DoNothingAction();
            }
        }


        /// <summary>
        /// For example, a decoded "DoNothingAction|DoNothingAction" splits into type and payload,
        /// and the registered builder creates the action. If either part is empty or no builder is
        /// registered, the original undecoded value goes to ParseOldConfig.
        /// </summary>
        public static PressKeyAction GenerateKeyActionFromSysSettingString(string value)
        {
            // Null or empty input maps straight to DoNothingAction without going through the
            // converter.
            if (string.IsNullOrEmpty(value))
            {
                return new DoNothingAction();
            }

            var converter = new SysSettingStringConverter();
            var strValue = converter.FromSysSettingString(value);

            string type;
            string keyValue;

            SplitTwoPartUsingChar(strValue, '|', out type, out keyValue);

            if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(keyValue))
            {
                var b = GetBuilder(type);
                if ( b!= null)
                    return b.Create(keyValue);
            }

            return ParseOldConfig(value);
        }

        /// <summary>
        /// Unlike key actions, these strings are not passed through the converter. Empty input, a
        /// malformed string or an unknown label all give a PrintConfiguration labelled
        /// "NotSelected".
        /// </summary>
        public static PrintConfiguration GeneratePrintConfiguration(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new PrintConfiguration("NotSelected");
            }

            string type;
            string keyValue;

            SplitTwoPartUsingChar(value, '|', out type, out keyValue);
            if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(keyValue))
            {
                var s = GetPrintConfigBuilder(type);
                if (s != null)
                    return s.Create(keyValue);
            }

            return new PrintConfiguration("NotSelected");
        }

        /// <summary>
        /// For example, "StoreConfiguration|StoreDestination:1;FileFormat:2" finds the builder
        /// labelled "StoreConfiguration", which parses the part after '|'. Any failure gives a
        /// default StoreConfiguration.
        /// </summary>
        public static StoreConfiguration GenerateStoreConfiguration(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return new StoreConfiguration();
            }

            string type;
            string keyValue;

            SplitTwoPartUsingChar(value, '|', out type, out keyValue);
            if (!string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(keyValue))
            {
                var s = GetStoreConfigBuilder(type);
                if (s != null)
                    return s.Create(keyValue);
            }

            return new StoreConfiguration();
        }

        /// <summary>
        /// Writes the runtime class name, then '|', then the action's ToString. A round trip
        /// through GenerateKeyActionFromSysSettingString therefore needs a builder whose Key equals
        /// that class name. A null action gives an empty string, which reads back as
        /// DoNothingAction.
        /// </summary>
        public static string PressedKeyActionToSysSettingString(PressKeyAction action)
        {
            if (action != null)
            {
                var strBuilder = new System.Text.StringBuilder();
                strBuilder.Append(action.GetType().Name + "|");
                strBuilder.Append(action);
                var converter = new SysSettingStringConverter();
                return converter.ToSysSettingString(strBuilder.ToString());
            }

            return string.Empty;
        }
    }
}
