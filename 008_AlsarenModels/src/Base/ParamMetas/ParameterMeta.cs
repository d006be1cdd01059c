/*
 * Reads an INI-like text of [Section] headers and Name = Value lines, turning each section into a
 * list of parameter metas or a list of raw default values. ParameterMetaLoader drives the read,
 * hands each header name to a factory, and feeds every following line to that section's AddParam.
 * ParamMetaSection inspects each value text to choose an ArrayMeta, LinearMeta, EnumMeta, BoolMeta
 * or StringMeta; ParamDefaultValueSection just keeps name/value pairs. ParameterMetaPriority gives
 * metas and values a comparable priority Id used to resolve competing defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.Utilities;
using System.Text;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// 参数元数据和参数实例的区别:
    /// Meta : Step定义，值域定义等等不属于任何Application的通用定义，比如0-0.5 => int [0,10]等
    /// Param: 当前Application中的赋值
    /// 注 ：创建Meta工厂：ParameterMetaLoader
    /// </summary>
    public class ParameterMetaPriority
    {
        protected bool Equals(ParameterMetaPriority other)
        {
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requiring the exact runtime type means a UserDefinedParameterMetaPriority never
            // equals a plain priority, even with the same Id.
            if (obj.GetType() != GetType()) return false;
            return Equals((ParameterMetaPriority) obj);
        }

        public override int GetHashCode()
        {
           
            // Hashing by Id matches the Id-only equality within one type.
            return Id;
        }

        public static bool operator ==(ParameterMetaPriority left, ParameterMetaPriority right)
        {
            // Goes through object.Equals, which handles null operands before calling the override
            // above.
            return Equals(left, right);
        }

        public static bool operator !=(ParameterMetaPriority left, ParameterMetaPriority right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// 值越大，优先级越高。用于参数优先级的控制
        /// </summary>
        public int Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Internal constructors keep priority creation inside this assembly.
        /// </summary>
        internal ParameterMetaPriority(int id, string priority)
        {
            Id = id;
            Name = priority;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    //用户定制优先级，一般用于在UI界面修改参数并保存为文件中定制覆盖参数
    public class UserDefinedParameterMetaPriority:ParameterMetaPriority
    {
        internal UserDefinedParameterMetaPriority(int id, string priority)
            : base(id, priority)
        {
        }
    }

    public abstract class ParameterMeta : IModeParameterMeta
    {
        public string Name { get; internal set; }

        public RecordParams NameId
        {
            // Converted from Name on every read rather than stored.
            get { return VName.ToEnum(Name); }
        }

        public ParameterMeta OriginalMeta { get; set; }

        //完整表达包括Section的合成优先级,以便应用层对逻辑表达和应用层的表述
        public ParameterMetaPriority Priority { get; internal set; }

        ParameterMetaPriority IModeParameterMeta.Priority
        {
            get { return Priority; }
            set { Priority = value; }
        }

        public string Section { get; internal set; }

        /// <summary>
        /// 存储ParameterBase的WeakReference列表
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Holds the unparsed value text that each ParamMetaSection Create method stores.
        /// </summary>
        public string RawValue { get; set; }

        public string UserDefinedValue { get; set; }

        public abstract object GetDefault(string defaultValue);
        public virtual int GetSteps()
        {
            // -1 marks a meta without a countable set of values; subclasses return their own
            // count.
            return -1;
        }

        public abstract ParameterBase CreateParameter();
    }

    /// <summary>
    /// 从ModeParameter.txt中读取已经定义的步进参数列表，每个step对应一个meta元数据类，后面会有TGC共享等不同Section的概念
    /// </summary>
    public class ParameterMetaLoader
    {
        /// <summary>
        /// 从input流中返序列化ModeMetaParams
        /// </summary>
        public List<ParamMetaSection> LoadParamMetas(Stream file)
        {
            // Closes the stream when done, since leaveOpen stays false here.
            return Load(file, parsedLine => new ParamMetaSection(parsedLine));
        }

        /// <summary>
        /// With leaveOpen the stream stays open for the caller that owns it.
        /// </summary>
        public List<ParamDefaultValueSection> LoadDefaultValues(Stream file, bool leaveOpen = false)
        {
            // Passes leaveOpen through, so a caller that owns the stream can keep using it after
            // loading.
            return Load(file, parsedLine => new ParamDefaultValueSection(parsedLine), leaveOpen);
        }

        public List<ParamDefaultValueSection> LoadDefaultValuesText(string text)
        {
            // Parses in-memory text with the same rules as the stream loaders.
            using (var sr = new StringReader(text))
            {
                return ReadText(sr, parsedLine => new ParamDefaultValueSection(parsedLine));
            }
        }

        /// <summary>
        /// 从input流中返序列化ModeMetaParams或DefaultValueParams
        /// </summary>
        private List<T> Load<T>(Stream inputStream, Func<string, T> creater, bool leaveOpen = false) where T : ParamSection
        {
            List<T> sections = new List<T>();
            // Reads as UTF-8 but lets a byte order mark select another encoding; disposing the
            // reader closes the stream unless leaveOpen is true.
            using (var sr = new StreamReader(inputStream, Encoding.UTF8, true, 1024, leaveOpen))
            {
                sections = ReadText(sr, creater);
            }
            return sections;
        }

        private static List<T> ReadText<T>(TextReader sr, Func<string, T> creater) where T : ParamSection
        {
            //通过同一File加载不同类型的Section: ParamMetaSection，ParamDefaultValueSection
            T section = null;
            // One reader serves both section types, chosen by the creater factory.
            List<T> sections = new List<T>();

            while (true)
            {
                var line = sr.ReadLine();
                if (line == null)
                {
                    // The section still open at end of input is added here; without this the last
                    // section would be lost.
                    if (section != null)
                    {
                        sections.Add(section);
                    }
                    break;
                }
                line = line.Trim(' ', '\t');
                // Blank lines and lines starting with '#' are skipped; after trimming, a '#' later
                // in the line cuts everything from it on, including one inside quotes.
                if (line.Length == 0 || line[0] == '#') continue;
                var index = line.IndexOf('#');
                if (index > 0)
                {
                    line = line.Substring(0, index);
                }

                //格式: [xxx]: 一级Key
                if (line.StartsWith("["))
                {
                    if (section != null)
                    {
                        sections.Add(section);
                    }
                    // Trim removes every leading '[' and trailing ']', so "[Mode]" becomes "Mode".
                    line = line.Trim('[', ']');
                    section = creater(line);
                }
                    //格式: Name = Value : 提取二级Key和Value
                else
                {
                    // Lines before the first header have no section and are dropped.
                    if (section != null)
                    {
                        // Only the text between the first and second '=' is used as the value; a
                        // line without '=' throws on strs[1] and the catch skips it silently.
                        var strs = line.Split('=');
                        try
                        {
                            var name = strs[0].Trim(' ', '\t');
                            // Spaces, tabs and double quotes are trimmed from the value's ends
                            // only, so a quoted plain value loses its quotes while a bracketed
                            // list keeps the inner ones.
                            var paramValue = strs[1].Trim(' ', '\t', '"');
                            section.AddParam(name, paramValue);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }
            }
            return sections;
        }
    }

    /// <summary>
    /// 保存参数默认值的section，同名参数以后出现者为准
    /// </summary>
    public class ParamDefaultValueSection : ParamSection
    {
        public List<KeyValuePair<string, string>> Parameters
        {
            get { return _parameters; }
        }
        private List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        public ParamDefaultValueSection(string name)
        {
            Name = name;
        }

        public override bool AddParam(string name, string valueToBeParsed)
        {
            try
            {
                // A repeated name removes the earlier pair and appends the new one, so the last
                // occurrence wins and moves to the end of the list.
                var index = _parameters.FindIndex(pair => pair.Key == name);
                if (index >= 0)
                {
                    _parameters.RemoveAt(index);
                }
                var value = TokenHelper.DeleteComment(valueToBeParsed).Trim(' ');
                _parameters.Add(new KeyValuePair<string, string>(name, value));
            }
            catch (Exception)
            {
                Logger.WriteLineError("Unknown format for '{0}'", valueToBeParsed);
            }
            // The return value is false whether or not the pair was stored.
            return false;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// 保存参数Meta的section,是一组参数Meta的集合，用于标签化管理ParamMeta
    /// </summary>
    public class ParamMetaSection : ParamSection
    {
        private List<ParameterMeta> _parameters;
        public List<ParameterMeta> Params
        {
            get { return _parameters; }
        }

        public ParamMetaSection(string name)
        {
            Name = name;
            _parameters = new List<ParameterMeta>();
        }

        /// <summary>
        /// "PtrVel" "pw4.PerturbedVelocity = [-16.0,16.0];"依次为:ParamName;给值变量名和值;
        /// 
        /// 只给部分参数一步Step: 比如(-16.0,16.0,5)->[-16.0, -8.0, 0.0, 8.0, 16.0]
        ///      *ParameterMeta Name:"pw4.PerturbedVelocity"
        ///      *ParameterMeta Section:"PulseWaveDopplerAdvanced"
        ///      *valueToBeParsed为以下内容?
        /// [-20.0,20.0,41];      连续
        /// [10,40,3];         
        /// [0.01,1.0,10];   
        /// [0.01 0.05 0.1 0.2 0.3 0.4 0.5 0.7 1.0 5.0] //离散
        /// ["Normal","AMPD","WMPD","Variance"]; //enum
        /// "unknown" // string parameter
        /// </summary>
        public override bool AddParam(string paramName, string valueToBeParsed)
        {
            try
            {
                //如果modes.xml中有override参数，则覆盖指定参数
                var index = _parameters.FindIndex(param => param.Name == paramName);
                if (index >= 0)
                {
                    _parameters.RemoveAt(index);
                }

               var substring = TokenHelper.DeleteComment(valueToBeParsed);
                int i;
                if ((i = substring.IndexOf("[")) >= 0)
                {
                    // Scans forward from the first '[' and decides by whichever of '"' or ','
                    // appears first: ["Normal","AMPD"] gives an enum, [10,40,3] a linear range,
                    // and [0.01 0.05 0.1], with neither, an array.
                    for (int j = i + 1; j < substring.Length; j++)
                    {
                        if (substring[j] == '"')
                        {
                            //如果有引号，则认为是离散值且是string类型，如[“a”,”b”,”c”]
                            CreateEnumMeta(paramName, substring, valueToBeParsed);
                            return true;
                        }
                        if (substring[j] == ',')
                        {
                            //如果没有引号且有逗号，则是范围值
                            CreateLinearMeta(paramName, substring, valueToBeParsed);
                            return true;
                        }
                    }
                    //如果没有引号且没有逗号，则是离散值
                    CreateArrayMeta(paramName, substring, valueToBeParsed);
                    return true;
                }
                // Outside brackets the prefix decides: "string" and any unrecognised text both
                // become a StringMeta, "boolean" a BoolMeta.
                if (substring.StartsWith("string"))
                {
                    CreateStringMeta(paramName, substring, valueToBeParsed);
                    return true;
                }

                if (substring.StartsWith("boolean"))
                {
                    CreateBoolMeta(paramName, valueToBeParsed);
                    return true;
                }
                CreateUnknownMeta(paramName, valueToBeParsed);
                return true;
            }
            catch (Exception)
            {
                // Any exception from the Create methods, including parse and argument errors, is
                // logged and reported as false.
                Logger.WriteLineError("Unknown format for '{0}'", valueToBeParsed);
            }
            return false;
        }

        private void CreateUnknownMeta(string name, string textToBeParsed)
        {
            var meta = new StringMeta(name);
            meta.Section = Name;
            // RawValue keeps the full text as passed in, not the comment-stripped substring; the
            // same holds for every Create method.
            meta.RawValue = textToBeParsed;
            _parameters.Add(meta);
        }

        private void CreateStringMeta(string name, string substring, string textToBeParsed)
        {
            var meta = new StringMeta(name);
            meta.Section = Name;
            meta.RawValue = textToBeParsed;
            _parameters.Add(meta);
        }

        private string[] Split(string rawValue)
        {
            // Splitting on spaces and tabs with empty entries removed lets several blanks separate
            // two numbers.
            return rawValue.Split(new [] {' ','\t'}, StringSplitOptions.RemoveEmptyEntries);
        }

        private void CreateArrayMeta(string name, string substring, string textToBeParsed)
        {
            // begin and end bracket the text strictly inside the first '[' and the last ']'; with
            // no ']' the length turns negative and Substring throws.
            int begin = substring.IndexOf('[') + 1;
            int end = substring.LastIndexOf(']') - 1;
            var strs = Split(substring.Substring(begin, end - begin + 1));
            var values = new float[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                // float.Parse uses the invariant culture and throws on bad text, which AddParam
                // catches.
                values[i] = float.Parse(strs[i], CultureInfo.InvariantCulture);
            }
            var meta = new ArrayMeta(name, values);
            meta.RawValue = textToBeParsed;
            meta.Section = Name;
            _parameters.Add(meta);
        }

        private void CreateEnumMeta(string name, string substring, string textToBeParsed)
        {
            int begin = substring.IndexOf('[') + 1;
            int end = substring.LastIndexOf(']') - 1;
            substring = substring.Substring(begin, end - begin + 1);

            var names = new List<string>();
            begin = 0;
            while (begin < substring.Length)
            {
                // Each pass finds the next pair of quotes and keeps them in the name; commas and
                // spaces between pairs are skipped, and EnumMeta later trims the quotes.
                begin = substring.IndexOf('"', begin, substring.Length- begin);
                end = substring.IndexOf('"', begin + 1, substring.Length - begin - 1);
                // An unmatched last quote ends the loop, so its text is dropped.
                if (begin < 0 || end < 0)
                {
                    break;
                }
                names.Add(substring.Substring(begin, end - begin + 1));
                begin = end + 1;
            }
            var meta = new EnumMeta(name, names);
            meta.RawValue = textToBeParsed;
            meta.Section = Name;
            _parameters.Add(meta);
        }

        private void CreateBoolMeta(string name, string textToBeParsed)
        {
            var meta = new BoolMeta(name);
            meta.Section = Name;
            meta.RawValue = textToBeParsed;
            _parameters.Add(meta);
        }

        /// <summary>
        /// substring:[min,max,steps]   = [-10,10,3]
        /// </summary>
        private void CreateLinearMeta(string name, string substring, string textToBeParsed)
        {
            int begin = substring.IndexOf('[') + 1;
            int end = substring.LastIndexOf(']') - 1;

            // Empty parts are removed before counting, so "[10,,40,3]" still yields three parts,
            // while two or four parts throw.
            var strs = substring.Substring(begin, end - begin + 1).Split(new []{','}, StringSplitOptions.RemoveEmptyEntries);
            if (strs.Length != 3)
            {
                throw new FormatException(String.Format("Invalid data format: {0}, {1}", name, substring));
            }
            var min = float.Parse(strs[0], CultureInfo.InvariantCulture);
            var max = float.Parse(strs[1], CultureInfo.InvariantCulture);
            // Example: [-10,10,3] gives min -10, max 10 and three steps, which LinearMeta expands
            // to -10, 0, 10. The step count is parsed with the current culture, unlike the bounds.
            var steps = int.Parse(strs[2]);

            var meta = new LinearMeta(name, min, max, steps);
            meta.RawValue = textToBeParsed;
            meta.Section = Name;
            _parameters.Add(meta);
        }

        public override string ToString()
        {
            return Name;
        }

        public static ParameterMeta CreateMeta(string textToBeParsed, string name = null)
        {
            if (!String.IsNullOrEmpty(textToBeParsed))
            {
                if (String.IsNullOrEmpty(name))
                {
                    // A missing name falls back to "temp".
                    name = "temp";
                }
                // A throwaway section with an empty name does the parsing, so the returned meta
                // has an empty Section; a parse failure leaves Params empty and null is returned.
                var section = new ParamMetaSection("");
                section.AddParam(name, textToBeParsed);
                return section.Params.FirstOrDefault();
            }
            return null;
        }
    }
}
