/*
 * Collects the string names used for imaging modes, record identifiers and control parameters, so
 * that the same text is compared everywhere. Modes lists the mode names in one space-separated
 * string, the individual fields each hold one name, and V3DNames groups the 3D and 4D names.
 * Several values are built from other fields, so the order of declaration matters.
 */
namespace Alsaren.DataManager.Infrastructure
{
    public class N
    {
        /// <summary>模式字符串集合
        /// </summary>
        public const string
        Modes = "B TNonL CBI CBISync TM MAM PWV CFI HQFlow PDI Mpdi Npdi Mcfi Mpdi_CBI TVI EI SWEI TDI FM TVM PWD CWD " +
                    "TVD TherapyI VFlash V3D Free3D STIC RT3D MCut SRV PT B3D BSTIC BSRV BRT3D BMCut C3D CSRV CRT3D CFree3D " +
                    "CFIV3D V3D_F CFIFree3D Free3D_F PDIV3D PDIFree3D CFISTIC STIC_F PDISTIC PSWE MultiDoppler MultiTDDoppler " +
                    "UltrafastCBI UltrafastCBISync UrmB UrmCBI UrmCBISync";

        /// <summary>
        /// Static fields are initialized in textual order, so each field used in a concatenation
        /// below or in V3DNames must stay declared above its user. A field moved below would still
        /// be null when read, and _2DModeRecord would become "ModeRecord" instead of "BModeRecord".
        /// </summary>
        public static string B = "B", CFI = "CFI";
        /// <summary>
        /// Har holds the same text as TNonL, so the two names match each other in comparisons.
        /// </summary>
        public const string TNonL = "TNonL", Har = "TNonL";
        public static string HQFlow = "HQFlow", SWEI = "SWEI";
        public static string PDI = "PDI", Mpdi = "Mpdi", Npdi = "Npdi", Mcfi = "Mcfi", Mpdi_CBI="Mpdi_CBI";
        public static string TDI="TDI";
        public static string TVI="TVI";
        public static string EI="EI";
        public static string PT="PT";
        public static string PSWE="PSWE";
        public static string TM = "TM", MAM = "MAM", FM = "FM", PWD = "PWD", CWD = "CWD", TVD = "TVD",TVM="TVM";
        /// <summary>
        /// FREE3D holds "Free3D", the mixed-case spelling used in the Modes list, not the
        /// upper-case spelling of the field name.
        /// </summary>
        public static string STIC = "STIC", SRV = "SRV", V3D = "V3D", V3D_F = "V3D_F", FREE3D = "Free3D", FREE3D_F = "Free3D_F", RT3D = "RT3D";
        public static string CBI = "CBI",Trace="Trace", TherapyI = "TherapyI", CBISync = "CBISync", NewVFlash = "VFlash", UltrafastCBI= "UltrafastCBI", UltrafastCBISync="UltrafastCBISync";
        /// <summary>
        /// URM does not appear in the Modes list, unlike UrmCBI, UrmCBISync and UrmB.
        /// </summary>
        public static string UrmCBI = "UrmCBI", UrmCBISync = "UrmCBISync", UrmB = "UrmB", URM = "URM";
        public static string Flow3D = "Flow3D", CFIFree3D = "CFIFree3D", CFIV3D = "CFIV3D", PDIFree3D = "PDIFree3D", PDIV3D = "PDIV3D";
        public static string PWV = "PWV", PWVTM = "PWVTM";
        // the function name the 4D pages look the tissue 3D/4D function up by (009 FunctionIds.Tissue4DFunction)
        public static string Tissue4DFunction = "Tissue4DFunction";
        // the parameter names the touch panel's EI page names its controls by
        public static string Persistence = "Persistence", AcousticPower = "AcousticPower", Invert = "Invert", BaseLine = "BaseLine", FlashReduction = "FlashReduction", LineDensity = "LineDensity", FocusPosition = "FocusPosition", Smooth = "Smooth",
            Map = "Map", Frequency = "Frequency", PRF = "PRF", WallFilter = "WallFilter", PacketSize = "PacketSize", ColorLevel = "ColorLevel", Sensitivity = "Sensitivity", AutoFrequencyEnabled = "AutoFrequencyEnabled",
            Transparent = "Transparent", WinSize = "WinSize", OverLap = "OverLap", SoftCompress = "SoftCompress", HardCompress = "HardCompress", DynamicRange = "DynamicRange";
        public static string STRAINRATETM = "STRAINRATETM";
        public static string DopplerAudio = "DopplerAudio", ModeRecord = "ModeRecord";
        /// <summary>
        /// Each record id is a mode name followed by "ModeRecord", e.g. _2DModeRecord is
        /// "BModeRecord" and CMModeRecord is "FMModeRecord"; DopplerModeRecord uses the literal
        /// "Doppler" instead of a field.
        /// </summary>
        public static string _2DModeRecord = B + ModeRecord, CFModeRecord = CFI + ModeRecord,
                MMModeRecord = TM + ModeRecord,
                CMModeRecord = FM + ModeRecord,
                PWModeRecord = PWD + ModeRecord,
                DopplerModeRecord = "Doppler" + ModeRecord,
                CWModeRecord = CWD + ModeRecord,
                TraceModeRecord = Trace+ModeRecord,
                _3DModeRecord = V3D + ModeRecord,
                CVModeRecord = Flow3D + ModeRecord;
        /// <summary>
        /// Yields "TM+FM".
        /// </summary>
        public static string TMFM = TM + "+" + FM;
        public static string AviVideoId = "AVI";
        public const string ModeParameters = "ModeParameters";
        public static string CardicSoundTrace = "CardicSound", PulseTrace = "PulseTrace";
        public static readonly string B3D = "B3D", BSTIC = "BSTIC", BSRV = "BSRV", BRT3D = "BRT3D", BMCut = "BMCut", MCut = "MCut";
        public static readonly string C3D = "C3D", CSRV = "CSRV", CRT3D = "CRT3D", CFREE3D = "CFree3D";

        public static string MamStraight = "MamStraight", MamCurve = "MamCurve";
        public static string MultiDoppler = "MultiDoppler",MultiTDDoppler = "MultiTDDoppler";
        /// <summary>自动人工智能优化 automatic_tissue_interest_,应用于punet人工智能部分
        /// </summary>
        public static string ATI = "ATI", FlowStic = "FlowStic", STIC_F = "STIC_F", CFISTIC = "CFISTIC", PDISTIC = "PDISTIC";
        /// <summary>
        /// Gathers 26 names: the 3D and 4D entries of the Modes list plus Flow3D and FlowStic. The
        /// array stores the values the fields hold at type initialization, so assigning one of
        /// those fields later does not change it.
        /// </summary>
        public static string[] V3DNames = new string[] { STIC, SRV, V3D, V3D_F, FREE3D, FREE3D_F, RT3D, STIC_F, Flow3D, CFIFree3D, CFIV3D, PDIFree3D, PDIV3D, FlowStic, CFISTIC, PDISTIC, B3D, BSTIC, BSRV, BRT3D, BMCut, MCut, C3D, CSRV, CRT3D, CFREE3D };
    }
}
