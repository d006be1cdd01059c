/*
 * Turns spoken commands into touch-panel actions that take no argument. Named functions are looked
 * up by string key in the modes' function table and either flipped or forced on or off. Other
 * entries select a display format or image reference by index, or set the probe manager's freeze
 * state.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;


namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class TouchPanelAction : SpeechAction
    {
        public TouchPanelAction(string id, Action func) : base(id, func)
        {
        }

        /// <summary>
        /// Cine and Single Frame force the same "Cine/Single" function true and false, instead of
        /// toggling it.
        /// </summary>
        public static List<SpeechAction> CreateTouchPanelActions(TouchPanelViewModels touchPanel)
        {
            List<SpeechAction> tpActions = new List<SpeechAction>
		    {
			    new TouchPanelAction("Left Right", ()  => new Parameter(touchPanel.B.LateralReverse).ReverseBool()),
                new TouchPanelAction("Up Down", ()  => new Parameter(touchPanel.B.VerticalReverse).ReverseBool()),
                new TouchPanelAction("Full Screen", ()  => new Parameter(touchPanel.Modes.Funtions["FullScreen"]).ReverseBool()),
                new TouchPanelAction("EI", ()  => new Parameter(touchPanel.Modes.Funtions["ElastoSonography"]).ReverseBool()),
                new TouchPanelAction("ECG", ()  => new Parameter(touchPanel.Modes.Funtions["ECG"]).ReverseBool()),
                new TouchPanelAction("Cine", ()  => new Parameter(touchPanel.Modes.Funtions["Cine/Single"]).ForceTrue()),
                new TouchPanelAction("Single Frame", ()  => new Parameter(touchPanel.Modes.Funtions["Cine/Single"]).ForceFalse()),
                new TouchPanelAction("P View", ()  => new Parameter(touchPanel.Modes.Funtions["pView"]).ReverseBool()),
                new TouchPanelAction("Single", ()  => { touchPanel.Modes.Visual.DisplayMode.DisplayFormats.SelectedIndex = 0; }),
                new TouchPanelAction("Dual", ()  => { touchPanel.Modes.Visual.DisplayMode.DisplayFormats.SelectedIndex = 1; }),
                new TouchPanelAction("Quad", ()  => { touchPanel.Modes.Visual.DisplayMode.DisplayFormats.SelectedIndex = 2; }),
                new TouchPanelAction("ImageA", ()  => { touchPanel.Modes.Visual.DisplayMode.ImageReferences.SelectedIndex = 0; }),
                new TouchPanelAction("ImageB", ()  => 
                {
                    // ImageB to ImageD are selected only when that reference item is visible,
                    // whereas ImageA is always selected. This indexing needs at least four
                    // reference items.
                    if(touchPanel.Modes.Visual.DisplayMode.ImageReferences.Items[1].IsVisible)
                    {
                        touchPanel.Modes.Visual.DisplayMode.ImageReferences.SelectedIndex = 1;
                    }
                }),
                new TouchPanelAction("ImageC", ()  => 
                {
                    if(touchPanel.Modes.Visual.DisplayMode.ImageReferences.Items[2].IsVisible)
                    {
                        touchPanel.Modes.Visual.DisplayMode.ImageReferences.SelectedIndex = 2;
                    }
                }),
                new TouchPanelAction("ImageD", ()  => 
                {
                    if(touchPanel.Modes.Visual.DisplayMode.ImageReferences.Items[3].IsVisible)
                    {
                        touchPanel.Modes.Visual.DisplayMode.ImageReferences.SelectedIndex = 3;
                    }
                }),
                new TouchPanelAction("Freeze", ()  => 
                {
                    // Freeze and Unfreeze set the freeze state outright, so repeating either
                    // command has no further effect.
                    ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual.Freezed = true;
                }),
                new TouchPanelAction("Unfreeze", ()  => 
                {
                    ServiceManager.Instance.GetService<IProbeManager>().ScanImage.LiveVisual.Freezed = false;
                }),
		    };
            return tpActions;
        }
    }
}
