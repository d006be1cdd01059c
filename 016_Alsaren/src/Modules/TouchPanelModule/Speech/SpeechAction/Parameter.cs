/*
 * Wraps single touch-panel controls so voice actions can change them under the same conditions.
 * Parameter adjusts a bool or up-down view model by a spoken word or number, an arrow key, a
 * toggle or a forced state. The other wrappers handle STC bands, the multi-angle M switch,
 * colour-map choices and commands. Every adjusting method except STCParameter.Adjusted first
 * requires the control to be visible and enabled and otherwise does nothing. Changes are made by
 * writing Index, SelectedIndex or CurrentValue on the wrapped view model.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ColorMapPresetViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;
using Alsaren.Services.InputServices;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class STCParameter
    {
        public STCParameter(NamedViewModelBase parameter)
        {
            // The cast throws if the view model passed in is not an STCViewModel.
            _parameter = (STCViewModel)parameter;
        }

        public void Adjusted()
        {
            Logger.WriteLineInfo("STC Executed");
            var random=new Random();
            // Sets the first eight bands to 20 minus a value from 0 to 39, so each lands between
            // -19 and 20. The view model must therefore hold at least eight bands.
            for (int i = 0; i < 8; i++)
            {
                _parameter.Bands[i].CurrentValue = 20 -random.Next(0, 40);
            }
        }

        private STCViewModel _parameter;
    }

    public class MultipleAngleMParameter
    {
        public MultipleAngleMParameter(BoolViewModel parameter)
        {
            _parameter = parameter;
        }

        public void Adjusted(Key adjusted)
        {
            if (_parameter.IsVisible && _parameter.IsEnabled)
            {

                // Key.Up raises the index by one, and any other key lowers it.
                if (Key.Up == adjusted)
                {
                    _parameter.Index++;
                }
                else
                {
                    _parameter.Index--;
                }
                // When the switch is on after the step, 20 rotation presses are sent in one
                // randomly chosen direction, -1 or 1, with an IdleHelper wait between them.
                if (_parameter.IsChecked)
                {
                    var hardkeyboard = ServiceManager.Instance.GetService<IHardkeyboardService>();
                    var plus=new Random().Next(0, 2);
                    for (int i = 0; i < 20; i++)
                    {
                        hardkeyboard.ExecuteAction(ManagedParamIds.KeyboardRotation,plus==0?-1:1,false,false);
                        IdleHelper.UnsafeWait(.1);
                    }
                }
            }
        }

        private BoolViewModel _parameter;
    }

    public class ColorMapParameter
    {
        public ColorMapParameter(ColorMapChoicesViewModel parameter)
        {
            _parameter = parameter;
            // Seeding from a new Guid's hash gives each instance its own sequence even when
            // several are created at the same moment.
            _randomValue = new Random(Guid.NewGuid().GetHashCode());
        }

        public void Adjusted(Key adjusted)
        {
            if (_parameter.IsVisible && _parameter.IsEnabled)
            {
                // Index -1 or 0 opens the colour-map configuration window through its command. The
                // window is filled with seven random picks and saved before an index is chosen
                // below.
                if (-1 == _parameter.Index || _parameter.Index == 0)
                {
                    _parameter.ColorMapConfigCommand.Execute(null);
                    IdleHelper.UnsafeWait(1);
                    var uiService = ServiceManager.Instance.GetService<IUiService>();
                    var viewModel = uiService.Top.ViewModel as ColorMapConfigWindowViewModel;
                    // If the top window is not the configuration window after the wait, the method
                    // returns without choosing an index.
                    if (viewModel == null)
                    {
                        return;
                    }
                    for (int i = 0; i < 7; i++)
                    {
                        // Each pass picks a random category and then a random map within it, so
                        // the same map can be picked more than once.
                        var categoryRandom = _randomValue.Next(0, viewModel.ColorMapCategories.Count);
                        var mapsRandom = _randomValue.Next(0, viewModel.ColorMapCategories[categoryRandom].ColorMaps.Count);
                        viewModel.ColorMapCategories[categoryRandom].ColorMaps[mapsRandom].IsSelected = true;
                        viewModel.AddRemove.Execute(null);
                        IdleHelper.UnsafeWait(1);
                    }
                    viewModel.SaveAndExit.Execute(null);
                    IdleHelper.UnsafeWait(1);
                }
                // Picks any index from 0 to Values.Count - 1, and this also runs after the window
                // path above.
                _parameter.SelectedIndex = _randomValue.Next(0, _parameter.Values.Count);
            }
        }

        private readonly ColorMapChoicesViewModel _parameter;
        private readonly Random _randomValue;
    }

    public class CommandParameter
    {
        public CommandParameter(CommandBase parameter)
        {
            _parameter = parameter;
        }

        public void Adjusted(object obj)
        {
            // Passes obj straight to the command, but only while it is visible and enabled.
            if (_parameter.IsVisible && _parameter.IsEnabled)
            {
                _parameter.Execute(obj);
            }
        }
        private CommandBase _parameter;
    }

    public class Parameter
    {
        public Parameter(NamedViewModelBase parameter)
        {
            _parameter = parameter;
        }

        public void Adjusted(string value)
        {
            if (_parameter.IsVisible && _parameter.IsEnabled)
            {
                // For a bool control the value must parse as true or false; a word such as "up"
                // makes Convert.ToBoolean throw, which is caught and logged. Index is written only
                // when the parsed value differs from IsChecked, so "true" on a checked box changes
                // nothing.
                if (_parameter is BoolViewModel)
                {
                    try
                    {
                        var para = Convert.ToBoolean(value);
                        var parameter = _parameter as BoolViewModel;
                        if (!parameter.IsChecked.Equals(para))
                        {
                            _parameter.Index = (para ? 1 : 0);
                        }
                    }
                    catch (Exception)
                    {
                        Logger.WriteLineInfo("Excute command Failed!" + _parameter.Name);
                    }
                }
                else if (_parameter is UpDownViewModel)
                {
                    var parameter = _parameter as UpDownViewModel;
                    switch (value)
                    {
                        case "up":
                            _parameter.Index++;
                            break;
                        case "down":
                            _parameter.Index--;
                            break;
                        default:
                            try
                            {
                                // The value must parse as a decimal. An exact string match in
                                // Values selects that index; otherwise the value is clamped
                                // against the last entry. With Values "1","2","4", "2" gives index
                                // 1, "3" gives 0 and "5" gives 2. "2.0" is not found by Contains,
                                // so it is clamped and gives 0. A non-numeric value or last entry
                                // throws and is only logged.
                                var para = decimal.Parse(value);
                                var maxvalue = decimal.Parse(parameter.Values.Last());
                                if (parameter.Values.Contains(value))
                                {
                                    var index = parameter.Values.IndexOf(value);
                                    _parameter.Index = index;
                                }
                                else
                                {
                                    _parameter.Index = para > maxvalue ? parameter.Values.Count - 1 : 0;
                                }
                            }
                            catch (Exception)
                            {
                                Logger.WriteLineInfo("Excute command Failed!" + parameter.Name);
                            }
                            break;
                    }

                }
            }
        }

        public void Adjusted(Key adjusted)
        {
            if (_parameter.IsVisible && _parameter.IsEnabled)
            {
                // This uses the same step rule as MultipleAngleMParameter: Key.Up increments Index
                // and every other key decrements it.
                if (Key.Up == adjusted)
                {
                    _parameter.Index++;
                }
                else
                {
                    _parameter.Index--;
                }
            }
        }

        public void ReverseBool()
        {
            if (_parameter.IsVisible && _parameter.IsEnabled)
            {
                if (_parameter is BoolViewModel)
                {
                    // Index 1 is treated as on, so 1 becomes 0 and any other value becomes 1.
                    _parameter.Index = _parameter.Index == 1 ? 0 : 1;

                }
            }
        }

        public void ForceTrue()
        {
            if (_parameter.IsVisible && _parameter.IsEnabled)
            {
                if (_parameter is BoolViewModel)
                {
                    // Only Index 0 is changed here, and ForceFalse below changes only Index 1, so
                    // any other value is left alone.
                    if (_parameter.Index == 0)
                    {
                        _parameter.Index = 1;
                    }
                }
            }
        }

        public void ForceFalse()
        {
            if (_parameter.IsVisible && _parameter.IsEnabled)
            {
                if (_parameter is BoolViewModel)
                {
                    if (_parameter.Index == 1)
                    {
                        _parameter.Index = 0;
                    }
                }
            }
        }

        private NamedViewModelBase _parameter;
    }
}
