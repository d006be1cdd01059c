namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid
{
    /// <summary>
    /// How far the carotid display has got with an exam's 3D files.
    /// </summary>
    public enum Carotid3DParseState
    {
        Init,
        Normal,
        DownloadingError,
        LoadModel,
        LoadMDLModel,
        ParseSurfaceSuccess,
        Parse3DModelSuccess,
        ParseFailed
    }
}
