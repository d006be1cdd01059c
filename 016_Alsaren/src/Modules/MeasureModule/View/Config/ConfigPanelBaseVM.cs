/*
 * Base for the panels of the measurement configuration window. It holds the panel id, which also
 * serves as its description, and the owning window, and it requires Load and UnLoad from each
 * panel.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using System;
    using Alsaren.Infrastructure.ViewModels;

    public abstract class ConfigPanelBaseVM : ViewModel
    {
        public string Id { get; private set; }

        protected MeasureConfigWindowVM ConfigWindow;

        protected ConfigPanelBaseVM(string id, MeasureConfigWindowVM parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException();
            }

            ConfigWindow = parent;
            this.Id = id;
            this.Description = id;
        }

        /// <summary>
        /// Returns false when the panel could not be fully prepared.
        /// </summary>
        public abstract bool Load();

        public abstract bool UnLoad();
    }
}
