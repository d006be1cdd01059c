/*
 * Lets the user pick a hip growth type for a two-angle hip measurement through a modal choice
 * dialog. Six type keys are kept in a fixed order, and the dialog lists their long descriptions in
 * that same order, so a chosen index maps straight back to a key. Running the select command
 * preselects the item's first growth-type candidate and shows the dialog through the message box
 * service. On OK with a valid selection, it writes the key back to the item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.MeasureModule.Primitives.MultiMethod;
using Alsaren.Modules.MeasureModule.View.Menus;
using Alsaren.Modules.MeasureModule.View.WorkSheets;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class HipTwoAngleVM:MultiMethodItemVM
    {
        private readonly ChoicesViewModel<string> _typeChoices;
        /// <summary>
        /// Keys in display order; their positions are the indices the choice list uses, so index 2
        /// is Type IIb.
        /// </summary>
        private readonly List<string> _growthTypes;

        public Command SelectTypeCommand { get; private set; }

        /// <summary>
        /// Maps each key to the text shown in the dialog.
        /// </summary>
        private static readonly Dictionary<string, string> GrowthTypes = new Dictionary<string, string>
                                                                             {
                                                                                 {"Type I", "Type I: Normal according to age"},
                                                                                 {"Type IIa", "Type IIa: Dysplasia(delayed ossification) within 3 months"},
                                                                                 {"Type IIb", "Type IIb: Dysplasia(delayed ossification) after 3 months"},
                                                                                 {"Type IIIa", "Type IIIa: Subluxation(partial dislocation) with weak echo on hyaline convexity"},
                                                                                 {"Type IIIb", "Type IIIb: Subluxation(partial dislocation) with echo dense on hyaline convexity"},
                                                                                 {"Type IV", "Type IV: Total luxation(dislocation)"}
                                                                             };


        public HipTwoAngleVM(HipTwoAngle item, MeasureItemVM parentItem)
            : base(item, parentItem)
        {
            SelectTypeCommand = new Command("Type", OnSelectTypeCommandExecuted);
            _growthTypes = new List<string>
                           {
                               "Type I", "Type IIa", "Type IIb", "Type IIIa", "Type IIIb", "Type IV"
                           };
            _typeChoices = new ChoicesViewModel<string>("GrowthType");
            // Each key is turned into its description, so the visible list lines up index for
            // index with _growthTypes.
            _typeChoices.UpdateItems(_growthTypes.Select(GetTypeDescription).ToArray());
        }


        /// <summary>
        /// Returns the description for a key, or an empty string for a key not in the table, such
        /// as "Type V".
        /// </summary>
        public static string GetTypeDescription(string type)
        {
            string description;
            var find = GrowthTypes.TryGetValue(type, out description);
            if (!find)
            {
                description = string.Empty;
            }

            return description;
        }

        protected virtual void OnSelectTypeCommandExecuted(object param)
        {
            var firstCandidate = ((HipTwoAngle)Item).GrowthTypeCandidates.FirstOrDefault();
            if (firstCandidate != null)
            {
                // A candidate missing from the key list makes IndexOf return -1, which is an
                // out-of-range selection.
                _typeChoices.SelectedIndex = _growthTypes.IndexOf(firstCandidate);
            }
            else
            {
                // With no candidate, the same items are supplied again instead of a selection
                // being made.
                _typeChoices.UpdateItems(_typeChoices.Items);
            }


            var msgService = ServiceManager.Instance.GetService<IMessageBoxService>();
            // Without a message box service, the dialog is not shown and nothing changes.
            if (msgService != null)
            {
                var result = msgService.ShowMessageBoxEx(Description, _typeChoices,
                                                         "Measure.HIP.GrowthTypes", "Measure.ItemConfiguration.CommandButton",
                                                         Brushes.Black,
                                                         MessageBoxButtonEnum.OK_Cancel, null);
                // Button1 is OK in the OK/Cancel pair; Cancel leaves the growth type as it was.
                if (result == MessageBoxResultExtend.Button1Clicked)
                {
                    // The bounds check skips the update when nothing valid is selected, for
                    // example index -1.
                    if (_typeChoices.SelectedIndex >= 0 && _typeChoices.SelectedIndex < _growthTypes.Count)
                    {
                        ((HipTwoAngle)Item).UpdateGrowthType(_growthTypes[_typeChoices.SelectedIndex]);
                    }
                }
            }
        }
    }
}
