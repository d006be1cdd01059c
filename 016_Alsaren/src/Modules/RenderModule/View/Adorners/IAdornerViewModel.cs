using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.RenderModule.View.Adorners
{
    /// <summary>
    /// The interface of adorner view model.
    /// </summary>
    public interface IAdornerViewModel : IActiveAware
    {
        /// <summary>
        /// Gets the adorner.
        /// </summary>
        /// <value>
        /// The adorner.
        /// </value>
        IAdorner Adorner { get; }
    }
}
