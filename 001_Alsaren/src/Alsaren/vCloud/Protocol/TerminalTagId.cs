/*
 * Numbers the terminal members from 210001 to 210031, one step per member with no gaps. The blank
 * lines between groups do not skip values, and names such as TerminalId, ExamId and PatientId
 * carry numbers unlike their namesakes in other enums.
 */
namespace Alsaren.vCloud.Protocol
{
    internal enum TerminalTagId
    {
        TerminalDataId = 210001,

        DataType = 210002,
        AddTerminalData = 210003,
        AddTerminalDataSuccess = 210004,

        TerminalRecordId = 210005,
        GetTerminalRecord = 210006,
        GetTerminalRecordSuccess =210007,

        StoragerInfo = 210008,
        StoragerAddress = 210009,
        StoragerPort = 210010,

        /// <summary>
        /// TerminalId, ExamId and AccessionNumber here are 210011, 210013 and 210014.
        /// </summary>
        TerminalId = 210011,
        RecordInfo = 210012,
        ExamId = 210013,
        AccessionNumber = 210014,
        CreateTime = 210015,
        GenderType = 210016,

        FirstName = 210017,
        LastName = 210018,

        Desc = 210019,

        PreviewImage = 210020,

        AddRecord = 210021,
        AddRecordSuccess = 210022,

        PatientId = 210023,
        Birthday = 210024,

        GetTerminalDataTargetUrl = 210025,
        GetTerminalDataTargetUrlResult = 210026,
        TerminalDataTargetUrl = 210027,

        /// <summary>
        /// The name differs from PreviewImageFileToken in LorvizoTagId, and so does the number.
        /// 210028 and 230042 are different tags.
        /// </summary>
        PreivewImageFileToken = 210028,

        /// <summary>
        /// ImageFileTokens continues from PreivewImageFileToken's 210028 with 210029, and
        /// Application ends the enum at 210031.
        /// </summary>
        ImageFileTokens = 210029,
        ImageFileToken = 210030,
        Application = 210031
    }
}
