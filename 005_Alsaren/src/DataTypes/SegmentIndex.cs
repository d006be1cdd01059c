using System.ComponentModel;

namespace Alsaren.DataTypes;

/// <summary>
/// Segment Index UI' not right when reverse value.
/// </summary>
public enum SegmentIndex
{
    /// <summary>
    /// Values 1 to 17 are left ventricle segments, 100 is the average and 200 and up are right
    /// ventricle segments. The RV entries reuse LV descriptions, so the description does not
    /// identify the segment.
    /// </summary>
    [Description("BA")]
    BA = 1, //Basal Anterior

    [Description("BAS")]
    BAS = 2, //Basal Anteroeptum

    [Description("BIS")]
    BIS = 3, //Basal Inferoeptum

    [Description("BI")]
    BI = 4, //Basal Inferior

    [Description("BIL")]
    BIL = 5, //Basal Inferolateral

    [Description("BAL")]
    BAL = 6, //Basal Anterolateral

    [Description("MA")]
    MA = 7, //Middle Anterior

    [Description("MAS")]
    MAS = 8, //Middle Anteroeptal

    [Description("MIS")]
    MIS = 9, //Middle Inferoeptal

    [Description("MI")]
    MI = 10, //Middle Inferior

    [Description("MIL")]
    MIL = 11, //Middle Inferolateral

    [Description("MAL")]
    MAL = 12, //Middle Anterolateral

    [Description("ApA")]
    ApA = 13, //Apical Anterior

    [Description("ApS")]
    ApS = 14, //Apical Septal

    [Description("ApI")]
    ApI = 15, //Apical Inferior

    [Description("ApL")]
    ApL = 16, //Apical Lateral

    [Description("Apex")]
    Apex = 17, //Apex

    [Description("Average")]
    Avg = 100, //Average

    [Description("FW-BAS")]
    FW_BAS = 200, //FW-Basal

    [Description("FW-MID")]
    FW_MID = 201, //FW-Middle

    [Description("FW-API")]
    FW_API = 202, //FW-Apical

    [Description("ApS")]
    RVApS = 203, //ApS

    [Description("MIS")]
    RVMIS = 204, //MIS

    [Description("BIS")]
    RVBIS = 205, //BIS

    /// <summary>
    /// The empty description gives this entry no visible label.
    /// </summary>
    [Description("")]
    Placeholder01 = 210,
}
