/*
 * Design-time import view model that builds one image view model from a body-pattern bitmap and
 * adds it to BodyPatterns eleven times. It uses the same working-directory rewriting as the
 * body-pattern design model.
 */
using System;
using System.IO;
using Alsaren.Modules.BodyPatternModule.View;


namespace Alsaren.Presentation.Shell.BodyPatternModule.DesignTimer
{
    public class DesignImportBodyPatternViewModel : ImportBodyPatternWindowViewModel
    {
        /// <summary>
        /// Starts as the working directory; it is readonly but can still be reassigned in the
        /// constructor below.
        /// </summary>
        private readonly string _projectPath = Environment.CurrentDirectory;
        public DesignImportBodyPatternViewModel()
        {
            if (_projectPath.IndexOf("UnitTestTarget", StringComparison.Ordinal) > 0)
            {
                _projectPath = _projectPath.Replace("UnitTestTarget", "target");
            }

            if (_projectPath.IndexOf("TestResults", StringComparison.Ordinal) > 0)
            {
                string[] fullPath = _projectPath.Split(new[] { "TestResults" }, StringSplitOptions.RemoveEmptyEntries);
                _projectPath = fullPath[0];
            }
            // The bitmap path climbs one level from the adjusted directory into
            // etc\BodyPatterns\ABD.
            var imageVm = ImageViewModel.CreateImageViewModel(new FileInfo(Path.Combine(_projectPath, @"..\etc\BodyPatterns\ABD\abdo_01.bmp")), null);

            // The same instance is added each time, so all eleven entries refer to one object.
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
            BodyPatterns.Add(imageVm);
        }
    }
}
