/*
 * Maps system icon values to image files under the executable's Resources\Images folder and
 * returns a file's bytes on request. Initialize must run before CreateIcon and registers only the
 * default user icon.
 */
namespace vCloud.Windows
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Alsaren.vCloud.Common.Client.Shared.Common.Enums;

    internal static class SystemIconContainer
    {
        private static readonly Dictionary<SystemIcon, string> _systemIconDirectory = new Dictionary<SystemIcon, string>();

        public static void Initialize()
        {
            string resourcesFullFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Images");

            _systemIconDirectory.Add(SystemIcon.DefaultUser, Path.Combine(resourcesFullFolder, "DefaultUserIcon.PNG"));
        }

        public static byte[] CreateIcon(SystemIcon systemIcon)
        {
            // Unregistered icons throw instead of returning null.
            if (!_systemIconDirectory.ContainsKey(systemIcon))
            {
                throw new System.Data.NoNullAllowedException(nameof(SystemIcon));
            }

            // The file is read from disk on every call; no bytes are cached.
            return File.ReadAllBytes(_systemIconDirectory[systemIcon]);
        }
    }
}
