// Stand-in for the DisplayPlugin assembly's manager interfaces, which the client implements over
// its own managers and hands to a display plugin.
using System;

namespace DisplayPlugin.Managers.Interfaces
{
    /// <summary>
    /// The client's display channels; Share shares an image or a movie (file id, is movie).
    /// </summary>
    public interface IVidChannelManager
    {
        Action<string, bool> Share { get; set; }
    }

    /// <summary>
    /// The client's local exam images.
    /// </summary>
    public interface IExamImageManager
    {
    }

    /// <summary>
    /// The client's local data; IsVelrilorServer tells whether the client is connected to a Velrilor server.
    /// </summary>
    public interface IVidLocalDataManager
    {
        bool IsVelrilorServer { get; set; }
    }
}
