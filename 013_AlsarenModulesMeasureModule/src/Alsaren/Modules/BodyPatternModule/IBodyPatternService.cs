// Written for the build: declared nowhere in the sources; only the members its callers use, as
// BodyPatternServiceImpl implements them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.BodyPatternModule
{
    /// <summary>
    /// Members with only a getter are read-only to callers; IsRunning is the one property they can
    /// also set.
    /// </summary>
    public interface IBodyPatternService
    {
        event EventHandler HighlightedBodyPatternChanged;

        event EventHandler CanHighlightBodyPatternChanged;

        ScreenBodyPattern HighlightedBodyPattern { get; }

        bool CanHighlightBodyPattern { get; }

        IReadableList<string> Categories { get; }

        IReadableList<BodyPatternInfo> BodyMarks { get; }

        bool IsRunning { get; set; }

        ImageSource GetBodyPatternImage(string bodyPatternName);

        void MoveMark(double xOffset, double yOffset);

        /// <summary>
        /// Returns a List&lt;FileInfo&gt;, which can be passed straight to MergeBodyPatternInfos,
        /// since that method takes an IList&lt;FileInfo&gt; together with a category name.
        /// </summary>
        List<FileInfo> LoadBodyPatternImageFilesFromDirectory(DirectoryInfo sourcePath);

        void MergeBodyPatternInfos(string category, IList<FileInfo> bodyPatterns);

        void SetActiveImageBodyPattern(BodyPatternInfo bodyPattern);

        void EnterImportView(string targetCategory);
    }
}
