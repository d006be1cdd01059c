/*
 * Resolves a recognised voice command to one SpeechAction. The constructor builds one list per
 * group once, keyed by group name. GetActionFromCommand then returns those same instances and
 * writes the command's Operation and ValueSet onto the action it finds. GetAction searches from
 * the most specific context outward: the top modal window, then the active touch-panel mode, then
 * the keyboard, touch panel, universal and mode groups. A name shared by several groups therefore
 * resolves to the first match in that order.
 */
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class SpeechActionContainer
    {
        public SpeechActionContainer(TouchPanelViewModels touchPanel)
        {

            _items = new Dictionary<string, List<SpeechAction>>();
            _touchPanel = touchPanel;

            // Group keys must match the Name of the modal view model or touch-panel mode that
            // GetAction looks up. Dictionary.Add throws if a key is repeated.
            _items.Add("Modes", ModeAction.CreateModeActions());
            _items.Add("Keyboard", KeyboardAction.CreateKeyboardActions());
            _items.Add("TouchPanel", TouchPanelAction.CreateTouchPanelActions(touchPanel));
            _items.Add("Universal", UniversalAction.CreateUniversalActions(touchPanel));
            _items.Add("Tissue", TissueAction.CreateTissueActions(touchPanel.B));
            _items.Add("Flow", FlowAction.CreateFlowActions(touchPanel.CF));
            _items.Add("Doppler", DopplerAction.CreatedDopplerActions(touchPanel.PW));
            _items.Add("NewPatientForm", NewPatientAction.CreateNewPatientActions());
            _items.Add("ArchiveWindow",ArchiveAction.CreateArchiveActions());

        }

        public SpeechAction GetActionFromCommand(string operation, string parameter, string number)
        {
            if (string.IsNullOrEmpty(operation)) return null;
            // For the five value operations the action name arrives in parameter. For example,
            // ('up', 'Frequency', null) finds the Frequency action of the active Flow or Doppler
            // group and sets Operation to 'up'. Any other operation is itself the action name, and
            // the found instance keeps whatever Operation and ValueSet an earlier command left on
            // it.
            switch (operation)
            {
                case "up":
                case "down":
                case "true":
                case "false":
                case "value":
                    var action = GetAction(parameter);
                    if (action != null)
                    {
                        action.Operation = operation;
                        action.ValueSet = number;
                    }
                    return action;
                default: return GetAction(operation);
            }
        }

        private SpeechAction GetAction(string actionId)
        {
            SpeechAction action;
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            if (uiService.Top.ViewModel != null)
            {
                // "Exit" closes any open modal through its Cancel command and returns null before
                // any group is searched.
                if (actionId == "Exit")
                {
                    uiService.Top.ViewModel.Cancel.Execute(null);
                    return null;
                }
                // A match here also gets TopViewModel so the action can reach the window's
                // commands.
                if (_items.ContainsKey(uiService.Top.ViewModel.Name))
                {
                    action = TryGetAction(_items[uiService.Top.ViewModel.Name], actionId);
                    if (action != null)
                    {
                        action.TopViewModel = uiService.Top.ViewModel;
                        return action;
                    }
                }
            }
            // Mode-specific names such as "Frequency" are found here only when the active
            // touch-panel mode's Name is a group key.
            if (_items.ContainsKey(_touchPanel.Modes.ActiveItem.Name))
            {
                action = TryGetAction(_items[_touchPanel.Modes.ActiveItem.Name], actionId);
                if (action != null)
                {
                    return action;
                }
            }
            action = TryGetAction(_items["Keyboard"], actionId);
            if (action != null)
            {
                return action;
            }
            action = TryGetAction(_items["TouchPanel"], actionId);
            if (action != null)
            {
                return action;
            }
            action = TryGetAction(_items["Universal"], actionId);
            if (action != null)
            {
                return action;
            }
            action = TryGetAction(_items["Modes"], actionId);
            if (action != null)
            {
                return action;
            }
            // When no group matches, the status display reports the name and null is returned, so
            // callers must check for null.
            var control = ServiceManager.Instance.GetService<IStatusInfoDisplay>();
            control.StatusText = "No respond action for " + actionId;
            return null;
        }

        private static SpeechAction TryGetAction(IEnumerable<SpeechAction> actionList, string command)
        {
            // The match is exact and case-sensitive, and the first entry with that Id wins.
            return actionList.FirstOrDefault(action => action.Id.Equals(command));
        }

        private readonly Dictionary<string, List<SpeechAction>> _items;
        private readonly TouchPanelViewModels _touchPanel;
    }
}
