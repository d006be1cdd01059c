/*
 * Declares a client for a remote measurement session reached by host IP. It covers connection
 * control, positioner axes, Xdcr setup values, beam alignment, searches, 1D, Z and ZX scans,
 * waveform capture, file output and scope settings. Each value is read or written through its own
 * Get or Set method. Many operations report through an int return, and text comes back through
 * caller-supplied StringBuilder buffers.
 */
using System.Text;

namespace Alsaren.ApmTest;

public interface ISoniqClient
{
    /// <summary>
    /// Connection calls report their outcome as a bool; Connected and SoniqRunning are separate
    /// status checks.
    /// </summary>
    bool OpenSoniqConnection(string hostIp);

    bool Connected();

    bool CloseSoniqConnection();

    bool SoniqRunning();

    /// <summary>
    /// Text is written into a caller-supplied StringBuilder, the same style as
    /// GetPositionerAxisName and GetFileName.
    /// </summary>
    void GetSoniqClientVersion(StringBuilder clientVersion);

    /// <summary>
    /// The axis count is an int, while the positioner methods below address axes by a uint number.
    /// </summary>
    int GetPositionerAxisCount();

    void GetPositionerAxisName(uint axisNumber, StringBuilder axisName);

    void SetPosition(uint axisNumber, double positionValue);

    double GetPosition(uint axisNumber);

    void PositionerMoveAbs(uint axisNumber, double positionValue);

    /// <summary>
    /// Limits are read per axis, so a caller can check a target before SetPosition or
    /// PositionerMoveAbs.
    /// </summary>
    double GetPositionerLowLimit(uint axisNumber);

    double GetPositionerHighLimit(uint axisNumber);

    void SetXdcrXDim(double value);

    double GetXdcrXDim();

    void SetXdcrYDim(double value);

    double GetXdcrYDim();

    void SetXdcrFLY(double value);

    double GetXdcrFLY();

    void SetXdcrRadius(double value);

    double GetXdcrRadius();

    void SetXdcrCurvedArray(bool value);

    bool GetXdcrCurvedArray();

    void SetXdcrSectorScanner(bool value);

    bool GetXdcrSectorScanner();

    double GetXdcrPRFHz();

    void SetXdcrPRFHz(double value);

    double GetXdcrFLX();

    void SetXdcrFLX(double value);

    double GetXdcrApertureXWidth();

    void SetXdcrApertureXWidth(double value);

    double GetXdcrFrameRate();

    void SetXdcrFrameRate(double value);

    int GetXdcrLineCount();

    void SetXdcrLineCount(int value);

    double GetXdcrPulsesPerScanLine();

    void SetXdcrPulsesPerScanLine(double value);

    double GetXdcrLineSpacing();

    void SetXdcrLineSpacing(double value);

    double GetXdcrLineIncrementalAngle();

    void SetXdcrLineIncrementalAngle(double value);

    double GetXdcrPowermW();

    void SetXdcrPowermW(double value);

    double GetXdcrBoundedPowermW();

    void SetXdcrBoundedPowermW(double value);

    double GetXdcrBoundedSqrPowermW();

    void SetXdcrBoundedSqrPowermW(double value);

    bool GetXdcrScanned();

    void SetXdcrScanned(bool value);

    void SetDistanceTrackingOffset(double value);

    double GetDistanceTrackingOffset();

    /// <summary>
    /// Progress, last result and Cancel take no operation argument, so none of them needs a value
    /// from the int-returning Start methods.
    /// </summary>
    int GetProgress();

    int GetLastResult();

    void Cancel();

    int StartBeamAlignment();

    /// <summary>
    /// Search and 1D scan axes are int values, unlike the uint axis numbers of the positioner
    /// calls.
    /// </summary>
    void SetSearchAxis(int axisNumber);

    int GetSearchAxis();

    void SetSearchStartPos(double value);

    double GetSearchStartPos();

    void SetSearchEndPos(double value);

    double GetSearchEndPos();

    int StartSearch();

    int ShowSearchPlaneDialog();

    int StartSearchPlane();

    void DigitizeWaveform();

    void CopyWaveformFcToSetupData();

    double GetWaveformParameterValue(int index);

    int GetWaveformPoints();

    /// <summary>
    /// Takes a count separate from the array; GetWaveformPoints reports the point count as an int.
    /// </summary>
    void GetWaveformData(double[] dataArray, int count);

    int Get1DScanAxis();

    void Set1DScanAxis(int value);

    int Start1DScan();

    double GetZScanStart();

    void SetZScanStart(double value);

    double GetZScanEnd();

    void SetZScanEnd(double value);

    int GetZScanPoints();

    void SetZScanPoints(int value);

    int StartZScan();

    void CopyZScanFcToSetupData();

    /// <summary>
    /// Z scan results are read one value at a time by int index.
    /// </summary>
    double GetZScanCalcResult(int index);

    int ZScanCalculate();

    double GetZXScanZStart();

    void SetZXScanZStart(double value);

    double GetZXScanZEnd();

    void SetZXScanZEnd(double value);

    int GetZXScanZPoints();

    void SetZXScanZPoints(int value);

    int StartZXScan();

    double GetZXScanIspta3();

    void ChangeDir(string pathName);

    int SaveFileAs(string fileName);

    void GetFileName(StringBuilder pathName);

    void MakeDir(string dir);

    /// <summary>
    /// Mode names, table format and output file are all strings; the int return is the only
    /// outcome.
    /// </summary>
    int CreateOutputTable(string modeName, string mode1, string mode2, string mode3, string tblFmt, string outputFile);

    /// <summary>
    /// Scope sensitivity is set and read per int channel.
    /// </summary>
    void SetScopeSensitivity(int channel, double value);

    double GetScopeSensitivity(int channel);

    void SetScopeWFSource(int channel);

    int GetScopeWFSource();

    void SetScopeTriggerSource(string source);

    void SetScopeTriggerLevel(double level);

    void SetScopeTimebase(double value);

    double GetScopeTimebase();
}
