/*
 * Identifies processing units by a name paired with a numeric compatibility id; ProcessUnitNames
 * holds the known units as static read-only values that other code can refer to instead of literal
 * strings.
 */
namespace Alsaren.DataManager.Infrastructure
{
    /// <summary>
    /// Immutable pair with no Equals override, so comparisons use default struct field-by-field
    /// equality; default(ProcessUnitId) has a null Name and id 0, unlike Empty.
    /// </summary>
    public struct ProcessUnitId
    {
        private readonly string _name;
        private readonly int _compatibleId;

        public string Name
        {
            get { return _name; }
        }

        public int CompatibleId
        {
            get { return _compatibleId; }
        }

        /// <summary>
        /// Stores both values as given; a null name or a reused id is accepted without checks.
        /// </summary>
        public ProcessUnitId(string name, int id)
        {
            _name = name;
            _compatibleId = id;
        }
    }

    public static class ProcessUnitNames
    {
        /// <summary>
        /// Empty uses an empty string rather than null and takes id 0, which none of the named
        /// units below use.
        /// </summary>
        public static readonly ProcessUnitId Empty = new ProcessUnitId(string.Empty, 0);
        /// <summary>
        /// The named units take ids 1 through 9 and 11 through 25, each used once; 10 is
        /// unassigned, so a new unit needs an id not listed here.
        /// </summary>
        public static readonly ProcessUnitId VFUTransformerFilter = new ProcessUnitId("VFUTransformerFilter", 1);
        public static readonly ProcessUnitId SmoothFilter = new ProcessUnitId("SmoothFilter", 2);
        public static readonly ProcessUnitId VolumeFilter = new ProcessUnitId("VolumeFilter", 3);
        public static readonly ProcessUnitId TissueCorrFilter = new ProcessUnitId("TissueCorrFilter", 4);
        public static readonly ProcessUnitId FlowCorrFilter = new ProcessUnitId("FlowCorrFilter", 5);
        public static readonly ProcessUnitId VFusionFilter = new ProcessUnitId("VFusionFilter", 6);
        public static readonly ProcessUnitId V2SFilter = new ProcessUnitId("V2SFilter", 7);
        public static readonly ProcessUnitId FlowActivitor = new ProcessUnitId("FlowActivitor", 8);
        public static readonly ProcessUnitId DopActivitor = new ProcessUnitId("DopActivitor", 9);
        public static readonly ProcessUnitId TFModeDisp = new ProcessUnitId("TFModeDisp", 11);
        public static readonly ProcessUnitId ThreeDDisp = new ProcessUnitId("ThreeDDisp", 12);
        public static readonly ProcessUnitId MModeDisp = new ProcessUnitId("MModeDisp", 13);
        public static readonly ProcessUnitId DopDisp = new ProcessUnitId("DopDisp", 14);
        public static readonly ProcessUnitId TraceDisp = new ProcessUnitId("TraceDisp", 15);
        public static readonly ProcessUnitId DopTraceDisp = new ProcessUnitId("DopTraceDisp", 16);
        public static readonly ProcessUnitId ElastoActivitor = new ProcessUnitId("ElastoActivitor", 17);
        public static readonly ProcessUnitId MAMModeDisp = new ProcessUnitId("MAMModeDisp", 18);
        public static readonly ProcessUnitId DopAudioPlay = new ProcessUnitId("DopAudioPlay", 19);
        public static readonly ProcessUnitId FlowMAMModeDisp = new ProcessUnitId("FlowMAMModeDisp", 20);
        public static readonly ProcessUnitId TherapyIActivitor = new ProcessUnitId("TherapyIActivitor", 21);
        public static readonly ProcessUnitId Free3DVolumeFilter = new ProcessUnitId("Free3DVolumeFilter", 22);
        public static readonly ProcessUnitId PWVModeDisp = new ProcessUnitId("PWVModeDisp", 23);
        public static readonly ProcessUnitId PWVActivitor = new ProcessUnitId("PWVActivitor", 24);
        /// <summary>
        /// Highest id in use is 25, held by this unit.
        /// </summary>
        public static readonly ProcessUnitId FlowInterpolatingFilter = new ProcessUnitId("FlowInterpolatingFilter", 25);

    }
}
