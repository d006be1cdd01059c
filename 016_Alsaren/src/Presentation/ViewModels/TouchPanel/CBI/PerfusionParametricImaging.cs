/*
 * Touch-panel view models for perfusion parametric imaging. ParametricImageViewModel wraps one
 * ParametricImage, relays its image changes as property notifications and drops its selection when
 * the image disappears. PerfusionParametricImagingViewModel builds one wrapper per image of the
 * function and forwards a chosen image to the function as SelectedImage. It also keeps a
 * Rect/Trace choice list in step with the function's DrawingStyle in both directions, but only
 * between OnActive and OnDeActive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Manager;
using Alsaren.Models.SpecificImpl.Modes.CBI;
using Alsaren.Services.InputServices;

namespace Alsaren.Presentation.ViewModels.TouchPanel.CBI
{
    public class ParametricImageViewModel : NotificationObject
    {
        #region Private Members
        private readonly ParametricImage _image;
        private bool _isSelected;
        #endregion

        #region Public Properties

        public ParametricImage Source
        {
            get { return _image; }
        }

        public string Title
        {
            get { return _image.Title; }
        }

        public ImageSource Image
        {
            get { return _image.Image; }
        }

        /// <summary>
        /// An image can only be chosen once its bitmap exists; this value flips as ImageChanged
        /// reports new images.
        /// </summary>
        public bool CanSelect
        {
            get { return _image.Image != null; }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // A notification is raised only on a real change, so assigning the same value
                // again is silent.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        #endregion

        #region Constructor

        public ParametricImageViewModel(ParametricImage image)
        {
            if (image == null) throw new ArgumentNullException("image");
            _image = image;
            // The model's ImageChanged event drives the Image and CanSelect notifications raised
            // in the handler below.
            _image.ImageChanged += ImageOnImageChanged;
        }

        #endregion

        #region Private Functions

        private void ImageOnImageChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => Image);
            RaisePropertyChanged(() => CanSelect);  
            // A selected tile whose image has gone is deselected, so IsSelected cannot stay true
            // while CanSelect is false.
            if (Image==null)
            {
                IsSelected = false; 
            }
        }

        #endregion
    }

    public class PerfusionParametricImagingViewModel : ModalUiViewModel
    {
        #region Private Members

        private readonly PerfusionParametricImagingFunction _function;

        #endregion

        #region Public Properties

        public ButtonCommand Save { get; private set; }

        public ButtonCommand Print { get; private set; }

        public IEnumerable<ParametricImageViewModel> ParametricImages { get; private set; }

        public ChoicesViewModel<SelectionItem> DrawingStyle { get; private set; }

        #endregion

        #region Constructor

        public PerfusionParametricImagingViewModel(PerfusionParametricImagingFunction function)
        {
            if (function == null) throw new ArgumentNullException("function");            
            _function = function;
            
            Save = new ButtonCommand("Save", OnSaveExecute)
            {
                Description = "Save",
                Icon =Alsaren.Infrastructure.Enums.IconEnum.Save
            }; 
            Print = new ButtonCommand("Print", OnPrintExecute)
            {
                Description = "Print",
                Icon =Alsaren.Infrastructure.Enums.IconEnum.Print
            };
            // Wrappers are built once from the function's current PPIImages; ParametricImages is
            // not rebuilt afterwards.
            var images = new List<ParametricImageViewModel>();
            foreach (var image in _function.PPIImages)
            {
                images.Add(new ParametricImageViewModel(image));
            }
            ParametricImages = images;
            // Starts at index 0 (Rect). The items carry the values 1 and 2, which the handlers
            // below convert to and from the numeric value of the function's DrawingStyle.
            DrawingStyle = new ChoicesViewModel<SelectionItem>("DrawingStyle", 0, new[]
            {
                new SelectionItem(1) { Description = "Rect" },
                new SelectionItem(2) { Description = "Trace" }
            });
        }

        #endregion

        #region Private Functions
        private void OnPrintExecute(object o)
        {
        }

        private void OnSaveExecute(object o)
        {
        }

        /// <summary>
        /// Only the given wrapper is marked as selected; other wrappers keep their IsSelected.
        /// Passing null clears the function's SelectedImage without touching any wrapper.
        /// </summary>
        public void OnImageSelected(ParametricImageViewModel image)
        {
            if (image != null)
            {
                image.IsSelected = true;
                _function.SelectedImage = image.Source;
            }
            else
            {
                _function.SelectedImage = null;
            }
        }

        #endregion
        #region Overrides

        public override void OnActive()
        {
            base.OnActive();
            DrawingStyle.SelectItemChanged += DrawingStyleOnSelectItemChanged;
            _function.DrawingStyleChanged += FunctionOnDrawingStyleChanged;
            // Pulls the function's current style into the list right away, because changes made
            // while inactive were not observed.
            FunctionOnDrawingStyleChanged(null, null);

            ICursorService cursorService = ServiceManager.Instance.GetService<ICursorService>();
            // The Cursor action is sent only while the cursor is hidden; if the cursor is already
            // shown, nothing is sent.
            if (!cursorService.ShowCursor)
            {
                IHardkeyboardService hardkeyboardService = ServiceManager.Instance.GetService<IHardkeyboardService>();
                hardkeyboardService.ExecuteAction(Alsaren.Infrastructure.Enums.ManagedParamIds.Cursor,0,false,false);
            }
        }

        private void FunctionOnDrawingStyleChanged(object sender, EventArgs e)
        {
            // Style None has no matching item, so after the items are refreshed the selection is
            // cleared with index -1.
            if (_function.DrawingStyle == Alsaren.Models.SpecificImpl.Modes.CBI.DrawingStyle.None)
            {
                DrawingStyle.UpdateItems(DrawingStyle.Items);
                DrawingStyle.SelectedIndex = -1;
            }
            else
            {
                // The style is matched by its number written in the invariant culture. A style
                // whose numeric value is 2 becomes "2" and selects the item with that Value, index
                // 1 (Trace). If no item matches, SelectedIndex keeps its previous value.
                var value = ((int)_function.DrawingStyle).ToString(CultureInfo.InvariantCulture);
                for (int i = 0; i < DrawingStyle.Items.Count; i++)
                {
                    if (DrawingStyle.Items[i].Value == value)
                    {
                        DrawingStyle.SelectedIndex = i;
                    }
                }
            }
        }

        public override void OnDeActive()
        {
            base.OnDeActive();
            // Both subscriptions made in OnActive are removed, so the list and the function stop
            // affecting each other until the next activation.
            _function.DrawingStyleChanged -= FunctionOnDrawingStyleChanged;
            DrawingStyle.SelectItemChanged -= DrawingStyleOnSelectItemChanged;
        }

        private void DrawingStyleOnSelectItemChanged(object sender, EventArgs e)
        {
            // A null selection, such as the index -1 set for style None, leaves the function's
            // style unchanged.
            if (DrawingStyle.SelectedValue != null)
            {
                // The item's string Value is parsed as an invariant integer and cast to the enum,
                // the reverse of the mapping in FunctionOnDrawingStyleChanged.
                var style = (Alsaren.Models.SpecificImpl.Modes.CBI.DrawingStyle)int.Parse(DrawingStyle.SelectedValue.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                _function.DrawingStyle = style;
            }
        }

        #endregion
    }
}
