/*
 * Adds an extension that reports whether a platform value is Windows.
 */
using System;

namespace Alsaren.Infrastructure
{
    public static class AlsarenOsPlatformExtensions
    {
        public static Boolean IsWin(this AlsarenOsPlatform os)
        {
            return os == AlsarenOsPlatform.Windows;
        }
    }
}
