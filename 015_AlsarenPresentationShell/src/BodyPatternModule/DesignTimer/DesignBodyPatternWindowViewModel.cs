/*
 * Design-time body-pattern view model that fills ten fixed category names and eleven body-mark
 * bitmaps. It locates the images from the working directory, rewriting the path when it runs under
 * unit-test folders.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;
using Alsaren.Modules.BodyPatternModule;
using Alsaren.Modules.BodyPatternModule.View;

namespace Alsaren.Presentation.Shell.BodyPatternModule.DesignTimer
{
    public class DesignBodyPatternWindowViewModel : BodyPatternWindowViewModel
    {
        public DesignBodyPatternWindowViewModel()
        {
            // These ten strings become the category values.
            string[] category = { "腹部", "心脏", "妇科", "骨科", "产科", "儿科", "小器官", "双胞胎", "泌尿科", "血管" };
            BodyPatternCategories.UpdateValues(category);
            // Gives the "腹部" entry the value 0; that same string is the second argument of every
            // body mark added below.
            BodyPatternCategories.UpdateValue("腹部", 0);
            string currentDirectory = Environment.CurrentDirectory;
            // IndexOf > 0 ignores a match at index 0. Replace swaps every occurrence, for example
            // C:\w\UnitTestTarget\bin becomes C:\w\target\bin.
            if (currentDirectory.IndexOf("UnitTestTarget", StringComparison.Ordinal) > 0)
            {
                currentDirectory = currentDirectory.Replace("UnitTestTarget", "target");
            }

            // Keeps only the text before the first "TestResults", for example
            // C:\w\TestResults\run1 gives C:\w\ with its trailing separator. Because the match is
            // past index 0, that first piece is never empty.
            if (currentDirectory.IndexOf("TestResults", StringComparison.Ordinal) > 0)
            {
                string[] fullPath = currentDirectory.Split(new[] { "TestResults" }, StringSplitOptions.RemoveEmptyEntries);
                currentDirectory = fullPath[0];
            }

            // The collection is recreated here, replacing whatever value BodyMarks had before.
            BodyMarks = new ObservableCollection<BodyPatternInfo>();
            // Each relative path climbs one level from the adjusted directory into
            // etc\BodyPatterns\ABD. The Uri is absolute because the combined path is rooted. Only
            // the file name differs between these eleven entries.
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\abdo_01.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\abdo_02.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\abdo_03.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\abdo_04.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\abdo_05.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\body_01.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\body_02.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\body_03.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\body_04.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\body_05.bmp"), UriKind.Absolute))));
            BodyMarks.Add(new BodyPatternInfo(string.Empty, "腹部", string.Empty, new BitmapImage(new Uri(Path.Combine(currentDirectory, @"..\etc\BodyPatterns\ABD\body_06.bmp"), UriKind.Absolute))));
        }

        /// <summary>
        /// The setter is private, so the design data is set only in this class.
        /// </summary>
        public ObservableCollection<BodyPatternInfo> BodyMarks { get; private set; }
    }
}
