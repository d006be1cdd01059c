/*
 * Touch panel visual area control that loads its XAML and shows the debug element when the
 * FactoryDebug debugShowBorder setting is "1". Gesture event support is tied to the control's time
 * in the visual tree: it is registered on Loaded and unregistered on Unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using Alsaren.Controls.Gestures;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.CustomEventArgs;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule.View.Containers.Common;

namespace Alsaren.Modules.RenderModule.View.Containers.TouchPanel
{
    /// <summary>
    /// Interaction logic for VisualAreaControl.xaml
    /// </summary>
    public partial class VisualAreaControlOnTouch
    {
        public VisualAreaControlOnTouch()
        {
            this.InitializeComponent();
            if (ResourceManager.AppSettings("FactoryDebug", "debugShowBorder", "0") == "1")
            {
                _debugElement.Visibility = Visibility.Visible;
            }

            // Pairing Loaded with Unloaded keeps gesture registration to the periods when the
            // control is in the tree, including after repeated load cycles.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            Alsaren.Controls.Gestures.GestureEvents.RegisterGestureEventSupport(this);
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Alsaren.Controls.Gestures.GestureEvents.UnRegisterGestureEventSupport(this);
        }
    }
}
