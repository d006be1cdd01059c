using System;
using System.Globalization;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;

namespace Alsaren.Modules.TouchPanelModule.ViewModelAdapters
{
    /// <summary>
    /// Used to adapt full screen function
    /// </summary>
    internal class FullScreenFunctionAdapter : IViewModelAdapter
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets target view model
        /// </summary>
        public NamedViewModelBase TargetViewModel { get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// The layout schema instance
        /// </summary>
        private readonly ILayoutSchema _schema;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FullScreenFunctionAdapter"/> class.
        /// </summary>
        /// <param name="schema">Layout schema instance</param>
        public FullScreenFunctionAdapter(ILayoutSchema schema)
        {
            if (null == schema) throw new ArgumentNullException("schema");
            this._schema = schema;
            // Neither handler is ever unsubscribed, and both dereference TargetViewModel without a
            // check, so a view model must be assigned before either event fires.
            this._schema.FullScreenFunction.FullScreenChanged += new EventHandler(this.OnFullScreenStateChanged);
            this._schema.FullScreenFunction.IsEnabledChanged += this.OnFullScreenEnableChanged;
        }

        /// <summary>
        /// Called when FullScreen IsEnabled State Changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnFullScreenEnableChanged(object sender, EventArgs e)
        {
            this.TargetViewModel.IsEnabled = this._schema.FullScreenFunction.IsEnabled;
        }

        /// <summary>
        /// Called when FullScreen State Changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">update data with event args</param>
        private void OnFullScreenStateChanged(object sender, EventArgs e)
        {
            this.TargetViewModel.UpdateValue(this._schema.FullScreenFunction.FullScreen.ToString(CultureInfo.InvariantCulture), this.Index);
        }

        #endregion

        #region Implement IViewModelAdapter

        /// <summary>
        /// Gets or sets current index of visual state function
        /// </summary>
        public int Index
        {
            get
            {
                // FullScreen true maps to index 1, false to 0; any positive index written turns it
                // on.
                return this._schema.FullScreenFunction.FullScreen ? 1 : 0;
            }
            set
            {
                this._schema.FullScreenFunction.FullScreen = value > 0;
            }
        }

        #endregion
    }
}
