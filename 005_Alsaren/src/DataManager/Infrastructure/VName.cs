/*
 * Maps RecordParams values to parameter names and back through two dictionaries that are filled
 * lazily and guarded by one lock. The first lookup through ToEnum or ToDesc calls VerifyMap, which
 * runs InitializeMap once. On Windows, InitializeMap loads the names from Alsaren.EnumMap.dll in
 * ServiceManager.RootPath when that file exists; otherwise the maps are built from the enum
 * itself. ToEnum gives names missing from the map fresh values above 100000, so a name that ToEnum
 * has registered maps back to the same text through ToDesc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Globalization;
using Alsaren.Infrastructure;

namespace Alsaren.DataManager.Infrastructure
{
    /// <summary>参数属性名和枚举值映射类
    /// </summary>
    public class VName
    {
        /// <summary>
        /// One lock covers both dictionaries and the flags; the methods below take it again while
        /// already holding it, which Monitor allows because it is reentrant.
        /// </summary>
        static object _mutex = new object();

        /// <summary>参数名和枚举值映射字典
        /// </summary>
        static Dictionary<int, string> _enumToDescriptionMap = new Dictionary<int, string>();
        static Dictionary<string, int> _descriptionToEnumMap = new Dictionary<string, int>();
        /// <summary>
        /// Every name that ToEnum had to invent a value for, in order of first use.
        /// </summary>
        static List<string> _undefined = new List<string>();

        static bool _mapInitialized;
        static bool _debugAssemblyExists = false;
        const string assemblyName = "Alsaren.EnumMap";

        /// <summary>
        /// Last invented value; ToEnum pre-increments it, so the first unknown name gets 100001.
        /// </summary>
        static int CustomParamIndex = 100000;

        /// <summary>初始化参数名映射字典和集合，查找EnumMap.dll
        /// </summary>
        public static void InitializeMap()
        {

            lock (_mutex)
            {
                if (!AlsarenOsPlatformExtensions.IsWin(ServiceManager.Os))
                {
                    // Off Windows the maps use the enum member names; Enum.GetValues returns
                    // members ordered by their unsigned value, and only those after INVALID_BEGIN
                    // are mapped.
                    RecordParams[] parms = (RecordParams[])Enum.GetValues(typeof(RecordParams));

                    bool Flag = false;

                    for (int i = 0; i < parms.Length; ++i)
                    {
                        if (parms[i] == RecordParams.INVALID_BEGIN)
                        {
#pragma warning disable S2583 // Conditionally executed code should be reachable
                            Flag = true;
#pragma warning restore S2583 // Conditionally executed code should be reachable
                        }

                        //Flag用于过滤无效参数到枚举对应值的映射
                        else if (Flag == true)
                        {
                            string keyText = parms[i].ToString(CultureInfo.InvariantCulture);

                            VName._enumToDescriptionMap[(int)parms[i]] = keyText;

                            VName._descriptionToEnumMap[keyText] = (int)parms[i];
                        }

                    }

                    return;
                }

                string mapPath = Path.Combine(ServiceManager.RootPath, assemblyName + ".dll");

                if (AlsarenFile.Exists(mapPath))
                {
                    // Once the assembly's initializer has run, later calls keep its maps instead
                    // of loading it again.
                    if (_debugAssemblyExists)
                    {
                        return;
                    }

                    try
                    {
                        Assembly assembly = AlsarenAssembly.Load(mapPath);

                        // A missing type surfaces as an exception from the next call and is logged
                        // by the catch below, before the maps have been cleared.
                        Type RecordParamsMapInitializerClass = assembly.GetType("Alsaren.EnumMap.RecordParamsMapInitializer");

                        MethodInfo method = RecordParamsMapInitializerClass.GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

                        if (method != null)
                        {
                            // Both maps are emptied before the external initializer fills them, so
                            // it supplies the complete mapping.
                            _descriptionToEnumMap.Clear();
                            _enumToDescriptionMap.Clear();
                            method.Invoke(null, new object[] { _descriptionToEnumMap, _enumToDescriptionMap });
                            _debugAssemblyExists = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed to execute method in:{0}-{1}-{2}. arguments:{3}.\r\nexception:{4}", assemblyName, "Alsaren.EnumMap.RecordParamsMapInitializer", "Initialize", null, ex);
                    }
                }
                else
                {
                    //Assembly：Alsaren.EnumMap.dll 文件缺失            
                    RecordParams[] parms = (RecordParams[])Enum.GetValues(typeof(RecordParams));

                    bool Flag = false;

                    for (int i = 0; i < parms.Length; ++i)
                    {
                        if (parms[i] == RecordParams.INVALID_BEGIN)
                        {
                            Flag = true;
                        }

                        //Flag用于过滤无效参数到枚举对应值的映射
                        else if (Flag == true)
                        {
                            // On Windows without the assembly, the description is the decimal
                            // number, e.g. a member with value 305 maps to and from "305", unlike
                            // the member names used off Windows.
                            string keyText = ((int)parms[i]).ToString(CultureInfo.InvariantCulture);

                            VName._enumToDescriptionMap[(int)parms[i]] = keyText;

                            VName._descriptionToEnumMap[keyText] = (int)parms[i];
                        }

                    }
                }
            }
        }

        /// <summary>尝试由属性名获取参数的枚举值
        /// </summary>
        public static RecordParams ToEnum(string description)
        {
            // Null or empty text maps to INVALID_VALUE without touching the maps.
            if (String.IsNullOrEmpty(description))
            {
                return RecordParams.INVALID_VALUE;
            }
            int enumValue = 0;
            lock (_mutex)
            {
                VerifyMap();

                // Numeric text is taken as the value itself without a map lookup, so "42" returns
                // value 42 even when 42 is not mapped.
                if (!Int32.TryParse(description, out enumValue))
                {
                    // A name starting with a digit, such as "2DGain", is looked up as "_2DGain";
                    // ToDesc strips the underscore again.
                    if (Char.IsNumber(description, 0))
                    {
                        description = "_" + description;
                    }
                    if (!_descriptionToEnumMap.TryGetValue(description, out enumValue))
                    {
                        // Unknown names get the next custom value and are stored in both maps, so
                        // a second call with the same name returns the same value.
                        int newValue = ++CustomParamIndex;
                        _descriptionToEnumMap[description] = newValue;
                        _enumToDescriptionMap[newValue] = description;
                        enumValue = newValue;
                        _undefined.Add(description);
                    }
                }
            }
            return (RecordParams)enumValue;
        }

        /// <summary>按名字转换为枚举
        /// </summary>
        public static string ToEnumString(string valueOrEnumText)
        {
            // Normalises text by going to the value and back: "42" becomes the description mapped
            // to 42, and an unknown name is registered and comes back unchanged.
            return ToDesc(ToEnum(valueOrEnumText));
        }

        /// <summary>初始化参数，字典和集合，查找EnumMap.dll
        /// </summary>
        public static void VerifyMap()
        {
            lock (_mutex)
            {
                if (!_mapInitialized)
                {
                    try
                    {
                        InitializeMap();
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLineError("Failed when verify RecordParams map. ex:{0}", ex);
                    }
                    // Set even when InitializeMap throws, so initialization is attempted once and
                    // later lookups use whatever the maps hold.
                    _mapInitialized = true;
                }
            }
        }

        /// <summary>由枚举值获取对应的属性名字符串
        /// </summary>
        public static string ToDesc(RecordParams paramEnum)
        {
            string description;
            lock (_mutex)
            {
                VerifyMap();

                if (!_enumToDescriptionMap.TryGetValue((int)paramEnum, out description))
                {
                    // An unmapped value is logged and described by its decimal number, e.g. "42".
                    Logger.WriteLineError("VName. unknown RecordParams {0}. ", paramEnum);
                    description = ((int)paramEnum).ToString(CultureInfo.InvariantCulture);
                }
            }
            // Removes the underscore that ToEnum adds before digit-leading names, so "_2DGain" is
            // returned as "2DGain".
            if (description.StartsWith("_"))
            {
                return description.Substring(1);
            }
            return description;
        }

        public static string ToDebug(RecordParams paramEnum)
        {
            string valueName = ToDesc(paramEnum);
            // Gives the enum's own text followed by the description, e.g. a custom value shows as
            // "100001<Foo>".
            return string.Format("{0}<{1}>", paramEnum, valueName);
        }


    }
}
