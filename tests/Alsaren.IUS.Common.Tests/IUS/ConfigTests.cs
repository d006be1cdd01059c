/*
 * Tests that section-grouped setting text is read into parameters by name and value type, then
 * turned back into sections and formatted as text. Load runs the analyser once per section, giving
 * it only that section's entries from Structs, and merges the results into one dictionary keyed by
 * parameter name alone. The tests cover a full round trip with a changed value, formatting
 * sections that have no parameters, a value of the wrong kind, and one name used in two sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.ConfigModel.Serializable.Interface;
using Alsaren.IUS.Common.ConfigModel.Serializable.ParademeterModels;
using Alsaren.IUS.Common.Utilities.ConfigHelper;
using Xunit;

namespace Alsaren.IUS.Common.Tests.IUS
{
    public class ConfigTests
    {
        /// <summary>
        /// The sample is written with CRLF line ends. Range settings give MinValue, MaxValue and
        /// DefaultValue, and Language gives a default value plus the Source list of allowed values.
        /// </summary>
        private const string Setting =
            "{\r\n" +
            "    \"ConnectInfo\": {\r\n" +
            "        \"Server\": \"127.0.0.1:8096\",\r\n" +
            "        \"ConnectionTimeout\": 30\r\n" +
            "    },\r\n" +
            "    \"GeneralInfo\": {\r\n" +
            "        \"AutoPlayCine\": true,\r\n" +
            "        \"CacheSize\": { \"MinValue\": 1024, \"MaxValue\": 1099511627776, \"DefaultValue\": 1073741824 },\r\n" +
            "        \"CineInterval\": { \"MinValue\": 1, \"MaxValue\": 10, \"DefaultValue\": 3 },\r\n" +
            "        \"Language\": { \"DefaultValue\": \"English\", \"Source\": [ \"English\", \"Chinese\" ] }\r\n" +
            "    }\r\n" +
            "}\r\n";

        /// <summary>
        /// Each entry names a section, a parameter and the type its value is read as. A parameter
        /// missing from this table is not described to the analyser.
        /// </summary>
        private static readonly FileParameterStruct[] Structs =
        {
            new FileParameterStruct { SectionName = "ConnectInfo", ParameterName = "Server", ValueType = typeof(string) },
            new FileParameterStruct { SectionName = "ConnectInfo", ParameterName = "ConnectionTimeout", ValueType = typeof(int) },
            new FileParameterStruct { SectionName = "GeneralInfo", ParameterName = "AutoPlayCine", ValueType = typeof(bool) },
            new FileParameterStruct { SectionName = "GeneralInfo", ParameterName = "CacheSize", ValueType = typeof(LongRangeValue) },
            new FileParameterStruct { SectionName = "GeneralInfo", ParameterName = "CineInterval", ValueType = typeof(IntRangeValue) },
            new FileParameterStruct { SectionName = "GeneralInfo", ParameterName = "Language", ValueType = typeof(SourceValue) },
        };

        private static Dictionary<string, IParameter> Load(string content)
        {
            var analysis = new AnalysisSerializableParamter();
            // The sections are analysed in this fixed order, ConnectInfo then GeneralInfo. That
            // order decides which value wins when two sections use the same name.
            var sections = new[] { "ConnectInfo", "GeneralInfo" }
                .Select(name => (ISerializableParameterSection)analysis.AnalyeseInfo(name, content, Structs.Where(x => x.SectionName == name)))
                .ToList();
            // The merged dictionary drops the section names, so each lookup below uses only the
            // parameter's name.
            return new ConvertSerislizableParameterToParameter().GetAllSectionParameters(sections);
        }

        [Fact]
        public void SettingTextIsParsedAndFormattedBack()
        {
            var parameters = Load(Setting);
            Assert.Equal("127.0.0.1:8096", ((StringParameter)parameters["Server"]).Value);
            Assert.Equal(30, ((IntParameter)parameters["ConnectionTimeout"]).Value);
            Assert.True(((BoolParameter)parameters["AutoPlayCine"]).Value);
            var cacheSize = (RangeLongParameter)parameters["CacheSize"];
            // A range parameter's Value comes from DefaultValue (1073741824 here), while MinValue
            // and MaxValue keep their bounds.
            Assert.Equal(new[] { 1024L, 1099511627776L, 1073741824L }, new[] { cacheSize.MinValue, cacheSize.MaxValue, cacheSize.Value });
            Assert.Equal(3, ((RangeIntParameter)parameters["CineInterval"]).Value);
            var language = (EnumStringParameter)parameters["Language"];
            Assert.Equal(new[] { "English", "Chinese" }, language.Source);
            Assert.False(language.IsChanged);

            language.ChangeParameterValue(new StringParameter { Value = "Chinese" });
            Assert.True(language.IsChanged);

            var sections = new ConvertParameterToSerislizableParameter().ChangeToSectionParameters(parameters.Values.ToList());
            // Only key fragments are checked here, so the exact layout of range and source values
            // is left to the reload below.
            var text = new FormatSerializableParameter().WriteSectionsFormat(sections);
            Assert.Contains("\"Server\": \"127.0.0.1:8096\"", text);
            Assert.Contains("\"AutoPlayCine\": true", text);

            // The files are written and read on Windows, where the lines end in CRLF.
            var again = Load(text.Replace("\r\n", "\n").Replace("\n", "\r\n"));
            // After the reload, Language's Value is "Chinese", so the change was written out. Its
            // Source and CineInterval's MaxValue of 10 come back unchanged.
            Assert.Equal("Chinese", ((EnumStringParameter)again["Language"]).Value);
            Assert.Equal(new[] { "English", "Chinese" }, ((EnumStringParameter)again["Language"]).Source);
            Assert.Equal(10, ((RangeIntParameter)again["CineInterval"]).MaxValue);
            Assert.Equal(1073741824L, ((RangeLongParameter)again["CacheSize"]).Value);
            Assert.Equal(30, ((IntParameter)again["ConnectionTimeout"]).Value);
        }

        // A section with no parameter left still writes, and so does a file with no section.
        [Fact]
        public void SectionsWithoutParametersAreStillWritten()
        {
            var format = new FormatSerializableParameter();
            // The expected text uses Environment.NewLine, because the formatter writes the
            // platform's line end rather than the CRLF of the sample.
            var nl = Environment.NewLine;

            var text = format.WriteSectionsFormat(new List<ISerializableParameterSection> { new SerializableParameterSection { Name = "ConnectInfo" } });
            // An empty section still writes its name and braces, indented by four spaces.
            Assert.Equal("{" + nl + "    \"ConnectInfo\": {" + nl + "    }" + nl + "}" + nl, text);
            Assert.Equal("{" + nl + "}" + nl, format.WriteSectionsFormat(new List<ISerializableParameterSection>()));
        }

        [Fact]
        public void ValueOfTheWrongKindFailsTheSection()
        {
            // xUnit's Assert.Throws<Exception> needs exactly System.Exception, not a subclass.
            // Here the text "soon" is given where an int is described.
            Assert.Throws<Exception>(() => Load(Setting.Replace("\"ConnectionTimeout\": 30", "\"ConnectionTimeout\": \"soon\"")));
        }

        // A setting named in two sections loads as the later section's, and the other settings load with it.
        [Fact]
        public void ASettingNamedInTwoSectionsDoesNotStopTheLoad()
        {
            var content = Setting.Replace("\"AutoPlayCine\": true", "\"ConnectionTimeout\": 60,\r\n        \"AutoPlayCine\": true");
            var structs = Structs.Concat(new[] { new FileParameterStruct { SectionName = "GeneralInfo", ParameterName = "ConnectionTimeout", ValueType = typeof(int) } });
            var analysis = new AnalysisSerializableParamter();
            var sections = new[] { "ConnectInfo", "GeneralInfo" }
                .Select(name => (ISerializableParameterSection)analysis.AnalyeseInfo(name, content, structs.Where(x => x.SectionName == name)))
                .ToList();

            var parameters = new ConvertSerislizableParameterToParameter().GetAllSectionParameters(sections);

            // 60 wins because GeneralInfo is analysed after ConnectInfo, which holds 30.
            Assert.Equal(60, ((IntParameter)parameters["ConnectionTimeout"]).Value);
            Assert.Equal("127.0.0.1:8096", ((StringParameter)parameters["Server"]).Value);
            Assert.True(((BoolParameter)parameters["AutoPlayCine"]).Value);
        }
    }
}
