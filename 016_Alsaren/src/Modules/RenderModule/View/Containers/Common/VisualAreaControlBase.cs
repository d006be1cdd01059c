/*
 * Base for visual area user controls: it holds a convert Matrix and a reverse Matrix as dependency
 * properties so they can be bound, and it exposes a font size read from application settings.
 */
namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Alsaren.Infrastructure;

    /// <summary> Abstract class VisualAreaControlBase </summary>
    public abstract class VisualAreaControlBase : UserControl
    {
        #region Constructor

        /// <summary> Class constructor </summary>
        protected VisualAreaControlBase()
        {
        }

        #endregion //end of constructor

        #region public properties

        /// <summary>Gets or sets Convert Matrix</summary>
        public Matrix ConvertMatrix
        {
            // Registered with no metadata, so a change raises no callback and an unset value is
            // the default Matrix.
            get { return (Matrix)GetValue(ConvertMatrixProperty); }
            set { SetValue(ConvertMatrixProperty, value); }
        }

        /// <summary>Gets or sets Reverse Matrix</summary>
        public Matrix ReverseMatrix
        {
            get { return (Matrix)GetValue(ReverseMatrixProperty); }
            set { SetValue(ReverseMatrixProperty, value); }
        }

        ///<summary> Gets ScaleFontSize </summary>
        public int ScaleFontSize
        {
            get
            {
                // Read and parsed on every get, not cached; "18" is passed as the third argument,
                // and int.Parse throws if the returned text is not a whole number.
                return int.Parse(ResourceManager.AppSettings("PanelResources", "ScaleFontSize", "18"));
            }
        }

        #endregion //end of public properties

        #region dependency properties

        ///<summary> ConvertMatrix DependencyProperty </summary>
        public static readonly DependencyProperty ConvertMatrixProperty = DependencyProperty.Register(
             "ConvertMatrix",
             typeof(Matrix),
             typeof(VisualAreaControlBase));

        ///<summary> ReverseMatrix DependencyProperty </summary>
        public static readonly DependencyProperty ReverseMatrixProperty = DependencyProperty.Register(
             "ReverseMatrix",
             typeof(Matrix),
             typeof(VisualAreaControlBase));

        #endregion
    }
}
