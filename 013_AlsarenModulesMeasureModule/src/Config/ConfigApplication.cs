/*
 * Wraps one measure application for a settings session. The constructor mirrors each of the
 * application's modes as a ConfigMode. Submit, Save and Cancel each start with IsModified, which
 * looks for a dirty value in mode params, folder params and folder item metas; if none is dirty
 * they return true without touching anything. Saving and reverting both go through the measure
 * service: DidSave reloads every mode first and passes false, and DidCancel passes true.
 * CurrentMode reads the service's working application, not the wrapped one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.MeasureModule.Config
{
    public class ConfigApplication
    {
        private readonly MeasureApplication _measureApplication;
        /// <summary>
        /// Filled once in the constructor, one entry per mode in the application's order.
        /// </summary>
        private readonly NamedList<string, ConfigMode> _modes;

        public INamedList<string, ConfigMode> Modes => _modes;

        /// <summary>
        /// Matches the working application's current ModeType against the Name of each entry.
        /// Returns null when there is no working application, no current mode, or no matching
        /// entry.
        /// </summary>
        public ConfigMode CurrentMode
        {
            get
            {
                IMeasureService measureService = ServiceManager.Instance.GetService<IMeasureService>();
                if (measureService.WorkingApplication != null && measureService.WorkingApplication.CurrentMode != null)
                {
                    return _modes.FirstOrDefault(x => x.Name == measureService.WorkingApplication.CurrentMode.ModeType);
                }

                return null;
            }
        }
        public ConfigApplication(MeasureApplication measureApplication)
        {
            if (measureApplication == null)
            {
                throw new ArgumentNullException();
            }
            _measureApplication = measureApplication;
            _modes = new NamedList<string, ConfigMode>();
            foreach (MeasureMode measureMode in _measureApplication.Modes)
            {
                _modes.Add(new ConfigMode(measureMode));
            }
        }

        /// <summary>
        /// Returns false only when the user picks Back, so the caller stays in the settings. An
        /// unchanged state, either exit choice, or a null selection all return true. With a null
        /// selection neither DidSave nor DidCancel runs.
        /// </summary>
        public bool Submit()
        {
            if (IsModified())
            {
                SelectionItem selection = ShowExitMessageBox();
                if (selection != null)
                {
                    // These strings must equal the Values given in ShowExitMessageBox; otherwise
                    // no branch matches and true is returned without saving or reverting.
                    if (selection.Value == "Back")
                    {
                        return false;
                    }
                    else if (selection.Value == "ExitWithoutSave")
                    {
                        DidCancel();
                    }
                    else if (selection.Value == "SaveAndExit")
                    {
                        DidSave();
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Saves without asking and always returns true; the service is not called when nothing is
        /// dirty.
        /// </summary>
        public bool Save()
        {
            if (IsModified())
            {
                DidSave();
            }
            return true;
        }
        /// <summary>
        /// Reverts without asking; like Save, it always returns true and skips the service when
        /// nothing is dirty.
        /// </summary>
        public bool Cancel()
        {
            if (IsModified())
            {
                DidCancel();
            }
            return true;
        }
        private void DidSave()
        {
            foreach (MeasureMode mode in _measureApplication.Modes)
            {
                mode.Reload();
            }
            IMeasureService measureService = ServiceManager.Instance.GetService<IMeasureService>();
            measureService.SaveMeasureApplication(_measureApplication, false);
        }
        /// <summary>
        /// Unlike DidSave, it does not reload the modes, and it passes true to
        /// SaveMeasureApplication.
        /// </summary>
        private void DidCancel()
        {
            IMeasureService measureService = ServiceManager.Instance.GetService<IMeasureService>();
            measureService.SaveMeasureApplication(_measureApplication, true);
        }

        /// <summary>
        /// Stops at the first dirty value: a mode's own Params first, then the Params and item
        /// metas of each of its AvailableFolders.
        /// </summary>
        private bool IsModified()
        {
            foreach (MeasureMode mode in _measureApplication.Modes)
            {
                if (mode.Params.Any(param => param.IsValueDirty))
                {
                    //本级参数
                    return true;
                }
                foreach (MeasureFolder folder in mode.AvailableFolders)
                {
                    if (folder.Params.Any(param => param.IsValueDirty)
                        || folder.AvailableItemMetas.Any(itemMeta => itemMeta.IsValueDirty))
                    {
                        //文件夹参数
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a one-column, three-row choice box and returns what the service returns, which
        /// Submit allows to be null. The Values drive Submit's branches; the Descriptions are what
        /// is shown.
        /// </summary>
        private SelectionItem ShowExitMessageBox()
        {
            IMessageBoxService messageBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
            IList<SelectionItem> items = new List<SelectionItem>
                                                {
                                                    new SelectionItem("SaveAndExit")
                                                        {
                                                            Description = "SaveExit"
                                                        },
                                                    new SelectionItem("ExitWithoutSave")
                                                        {
                                                            Description = "ExitWithoutSave"
                                                        },
                                                    new SelectionItem("Back")
                                                        {
                                                            Description = "Back"
                                                        }
                                                };

            var choices = new ChoicesViewModel<SelectionItem>("MultiChoice") { Columns = 1, Rows = 3 };
            choices.UpdateItems(items.ToArray());
            SelectionItem selection = messageBoxService.ShowMultiChoiceMessageBox("Question", "SettingChanged", choices, false);
            return selection;
        }
    }
}
