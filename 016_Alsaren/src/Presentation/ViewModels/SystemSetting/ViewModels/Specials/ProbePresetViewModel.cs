/*
 * Builds the lower levels of the preset tree: a probe holds categories, and a category holds
 * applications with their config files. Each update finds a child by Description or creates it, so
 * repeated calls for the same probe and category merge into one branch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Services.SystemServices;
namespace Alsaren.Presentation.ViewModels.SystemSetting.ViewModels.Specials
{
    public class ProbePresetViewModel : ViewModel
    {
        #region public variables
        #region public properties
        public ObservableCollection<CategoryPresetViewModel> CategoryPresets { get; private set; }
        #endregion
        #endregion
        #region constructors
        public ProbePresetViewModel(string probeName)
        {
            Description = probeName;
            CategoryPresets = new CustomObservableCollection<CategoryPresetViewModel>();
        }
        #endregion
        #region public methods
        /// <summary>
        /// Categories are matched by exact name, and the application work is passed down to that
        /// category.
        /// </summary>
        public void UpdateCategoryPresets(string categoryName, string appId, IList<FileInfo> configFiles)
        {
            var categoryPreset = CategoryPresets.FirstOrDefault(x => x.Description == categoryName);
            if (categoryPreset == null)
            {
                categoryPreset = new CategoryPresetViewModel(categoryName);
                CategoryPresets.Add(categoryPreset);
            }
            categoryPreset.UpdateApplicationPresets(appId, configFiles);
        }
        #endregion
    }

    /// <summary>
    /// Groups the application presets of one probe category; its Description is the category name.
    /// </summary>
    public class CategoryPresetViewModel : ViewModel
    {
        #region public variables
        #region public properties
        public ObservableCollection<ApplicationPresetViewModel> ApplicationPresets { get; private set; }
        #endregion
        #endregion
        #region constructors
        public CategoryPresetViewModel(string categoryName)
        {
            Description = categoryName;
            ApplicationPresets = new CustomObservableCollection<ApplicationPresetViewModel>();
        }
        #endregion
        #region public methods
        /// <summary>
        /// Null or empty file lists throw FileNotFoundException. An empty appId is skipped without
        /// error, and a repeated appId is ignored, so the first file list for that id is kept.
        /// </summary>
        public void UpdateApplicationPresets(string appId, IList<FileInfo> presetConfigFiles)
        {
            if (presetConfigFiles == null || presetConfigFiles.Count == 0) throw new FileNotFoundException("presetConfigFiles");
            if (!string.IsNullOrEmpty(appId))
            {
                if (ApplicationPresets.All(x => x.ApplicationId != appId))
                { 
                    // The category's Description is passed on with the files, so each application
                    // knows its category.
                    ApplicationPresets.Add(new ApplicationPresetViewModel(appId, Description, presetConfigFiles));
                }
            }
        }
        #endregion
    }
}
