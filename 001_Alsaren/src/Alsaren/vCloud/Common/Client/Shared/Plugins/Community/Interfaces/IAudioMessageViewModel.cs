/*
 * Audio chat message exposing its length in seconds and a Play event whose handlers receive a
 * string.
 */
using System;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces
{
    public interface IAudioMessageViewModel
    {
        int DurationInSeconds { get; }

        event EventHandler<string> Play;
    }
}
