/*
 * Lets the user choose an aliasing velocity for a Pisa item and writes it to the Pisa model. There
 * are three choices: the flow color bar's top value, its bottom value, or a value typed into a
 * text box. The constructor builds the three choices in AlsVelEnum order, binds them to a
 * ChoicesViewModel and selects the first. Focusing the text box selects the typed-entry choice.
 * The select command shows a dialog, casts the selected index to AlsVelEnum, resolves the
 * velocity, range-checks it and passes it to UpdateAlsVelocity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Adorners;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.MeasureModule.Primitives;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Services.MessageService;

namespace Alsaren.Presentation.ViewModels.Measurement.Specifics
{
    /// <summary>
    /// One choice row. Content holds the enum name used to find the row again, and ControlType sets
    /// the control for the row. CombinedValue holds the text read for the typed-entry row.
    /// </summary>
    public class CombinedEntity
    {
        public string CombinedValue { get; set; }

        public string Content { get; set; }

        public Type ControlType { get; set; }

        public Command KeyboardFocusCommand { get; set; }
    }

    public class PisaVM : ProtocolItemVM
    {
        /// <summary>
        /// The member order must match the positions in _entities, because SelectedIndex is cast
        /// straight to this enum.
        /// </summary>
        private enum AlsVelEnum
        {
            TopAlsVel,
            BottomAlsVel,
            UserEntryAlsVel
        }

        private readonly ChoicesViewModel<CombinedEntity> _choicesViewModel;
        private readonly List<CombinedEntity> _entities;

        public Command SelectAlsVelCommand { get; private set; }

        public ChoicesViewModel<CombinedEntity> ChoicesViewModel
        {
            get { return _choicesViewModel; }
        }

        public PisaVM(Pisa pisaItem, MeasureItemVM parentItem)
            : base(pisaItem, parentItem)
        {
            if (pisaItem == null)
            {
                throw new ArgumentNullException("PisaItem");
            }

            // The command is registered under Pisa.AlsVelKey.
            SelectAlsVelCommand = new Command(Pisa.AlsVelKey,
                OnSelectAlsVelCommandExecuted);

            _choicesViewModel = new ChoicesViewModel<CombinedEntity>("AlsVel");

            var enumCollection = new List<CombinedEntity>();
            enumCollection.Add(new CombinedEntity
            {
                Content = AlsVelEnum.TopAlsVel.ToString(),
                ControlType = typeof(TextBlock)
            });
            enumCollection.Add(new CombinedEntity
            {
                Content = AlsVelEnum.BottomAlsVel.ToString(),
                ControlType = typeof(TextBlock)
            });
            // Only this row gets a keyboard-focus command, so only focusing its text box changes
            // the selection.
            enumCollection.Add(new CombinedEntity
            {
                Content = AlsVelEnum.UserEntryAlsVel.ToString(),
                ControlType = typeof(TextBox),
                KeyboardFocusCommand = new Command("KeyboardFocus", OnGotKeyboardFocusCommandExecuted)
            });
            _entities = enumCollection;
            _choicesViewModel.UpdateItems(_entities);
            // The top color bar value is preselected.
            _choicesViewModel.SelectedIndex = 0;
        }

        protected virtual void OnGotKeyboardFocusCommandExecuted(object param)
        {
            if (_choicesViewModel != null)
            {
                // The row is found by its Content instead of a fixed index. If no row matches, -1
                // is returned and the selection is left unchanged.
                var index = _entities.FindIndex(x => x.Content.Equals(AlsVelEnum.UserEntryAlsVel.ToString()));
                if (index == -1)
                    return;
                _choicesViewModel.SelectedIndex = index;
            }
        }

        protected virtual void OnSelectAlsVelCommandExecuted(object param)
        {
            // Without a message box service the command does nothing.
            var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
            if (msgService == null)
            {
                return;
            }
            // The dialog shows this view model, and any result other than OK ends the command
            // without changes.
            var res = msgService.ShowMessageBoxEx("ColorAlsVel".Translate(), this, "Measure.Pisa.AlsVel", "Measure.ItemConfiguration.CommandButton",
                Brushes.Black);
            if (res != MessageBoxResultExtend.OK)
            {
                return;
            }

            var currentId = _choicesViewModel.SelectedIndex;
            // This rejects "no selection" (-1) and any stale index before the enum cast.
            if (currentId < 0 || currentId >= _entities.Count)
            {
                return;
            }

            // For example, index 1 casts to BottomAlsVel, which reads the color bar's Min.
            var alsVel = GetAliasingVelocity((AlsVelEnum)currentId);
            // Values above 500 or below zero, and NaN, are refused with a warning.
            double maxPisaAlsVel = 500d;
            // A value such as 620 shows the warning with 500 formatted into it, and the model is
            // not updated.
            if (float.IsNaN(alsVel) || alsVel > maxPisaAlsVel || alsVel < 0)
            {
                var warningText = string.Format("MaxAlsVelWarning".Translate(), maxPisaAlsVel);
                msgService.ShowMessageBox("Warning", warningText);
                return;
            }

            ((Pisa)Item).UpdateAlsVelocity(alsVel);
        }

        /// <summary>
        /// Returns NaN for a missing entry, a missing color bar, an empty bar value or a failed
        /// conversion. The caller then refuses the value.
        /// </summary>
        private float GetAliasingVelocity(AlsVelEnum alsVelEnum)
        {
            var alsVel = float.NaN;
            if (alsVelEnum == AlsVelEnum.UserEntryAlsVel)
            {
                // Index 2 is the typed-entry row. Empty text returns NaN without parsing.
                if (!string.IsNullOrEmpty(_entities[2].CombinedValue))
                {
                    float.TryParse(_entities[2].CombinedValue, out alsVel);
                }
                return alsVel;
            }
            var currentWritableScanImage = ServiceManager.Instance.GetService<IProbeManager>().ScanImage;
            // Uses the first IFlowColorBar adorner on the active visual of the current scan image.
            var flowColorBar = currentWritableScanImage.ActiveVisual.Adorners.FirstOrDefault(x => x != null && x is IFlowColorBar) as IFlowColorBar;
            if (flowColorBar == null)
            {
                return alsVel;
            }
            var velStr = "";
            if (alsVelEnum == AlsVelEnum.TopAlsVel)
            {
                velStr = flowColorBar.Max;
            }
            if (alsVelEnum == AlsVelEnum.BottomAlsVel)
            {
                velStr = flowColorBar.Min;
            }
            float value;
            if (string.IsNullOrEmpty(velStr) || !float.TryParse(velStr, out value))
            {
                return alsVel;
            }
            // The absolute value is taken, so a bottom value of "-40" is converted as 40. The
            // conversion goes from the bar's unit to Unit.ms.
            if (!Math.Abs(value).TryConvertUnit(flowColorBar.Unit, Unit.ms, out alsVel))
            {
                alsVel = float.NaN;
            }
            return alsVel;
        }
    }
}
