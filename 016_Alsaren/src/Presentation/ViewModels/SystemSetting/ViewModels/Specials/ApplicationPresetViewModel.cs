/*
 * Presents one application's preset for selection: its id, a display name, the full paths of its
 * config files and a selection flag that starts true. The display name is resolved once, in the
 * constructor, from the probe manager's available probes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;

namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials
{
    public class ApplicationPresetViewModel : ViewModel
    {
        private readonly IList<FileInfo> _configFiles;
        private bool _isSelected;

        public string ApplicationId { get; private set; }

        /// <summary>
        /// Builds a new array of full paths on every read.
        /// </summary>
        public string[] ConfigFiles
        {
            get
            {
                return _configFiles.Select(x => x.FullName).ToArray();
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        public ApplicationPresetViewModel(string applicationId, string category, IList<FileInfo> configFiles)
        {
            ApplicationId = applicationId;
            // Description is the resolved display name, or the id itself when no name is found.
            Description = GetApplicationNameById(applicationId);
            _configFiles = configFiles;
            _isSelected = true;
            RaisePropertyChanged(() => ConfigFiles);
        }

        /// <summary>
        /// Ids that start with "User" (ordinal, case-sensitive) are returned unchanged. Any other
        /// id is looked up across every available probe's applications, and the first one with an
        /// equal Id gives its Name. Without a match the id is returned, e.g. "User1" stays "User1",
        /// and an unknown id also stays as it is.
        /// </summary>
        private static string GetApplicationNameById(string applicationId)
        {
            string appName = null;
            if (applicationId.IndexOf("User", StringComparison.Ordinal) == 0)
            {
                appName = applicationId;
            }
            else
            {
                var probeAppService = ServiceManager.Instance.GetService<IProbeManager>();
                foreach (var info in probeAppService.AvailableProbes)
                {
                    foreach (var app in info.ApplicationInfos.Values.Where(app => app.Id == applicationId))
                    {
                        return app.Name;
                    }
                }
                appName = applicationId;
            }
            return appName;
        }
    }
}
