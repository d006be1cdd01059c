/*
 * Registry that maps an adorner's runtime type to the functions that build its view model and
 * choose its data template. Callers register creators for one of three kinds of target: a visual,
 * a visual within a view port, or a scan image. Later they ask the factory to build a view model
 * for a given adorner instance. All three kinds share one template-selector map, so the last
 * registration for a type sets the template that SelectTemplate uses.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.ViewPorts;

namespace Alsaren.Modules.RenderModule
{
    public class AdornerFactory : IAdornerFactory
    {
        private readonly Dictionary<Type, Func<IAdorner, IVisual, NotificationObject>> _visualAdornerViewModelCreators = new Dictionary<Type, Func<IAdorner, IVisual, NotificationObject>>();

        private readonly Dictionary<Type, Func<IAdorner, IVisual, IViewPort, NotificationObject>> _visualAreaAdornerViewModelCreators = new Dictionary<Type, Func<IAdorner, IVisual, IViewPort, NotificationObject>>();

        private readonly Dictionary<Type, Func<IAdorner, IScanImage, NotificationObject>> _scanImageAdornerViewModelCreators = new Dictionary<Type, Func<IAdorner, IScanImage, NotificationObject>>();

        private readonly Dictionary<Type, Func<IAdorner, string>> _adornerTemplateSeletctos = new Dictionary<Type, Func<IAdorner, string>>();


        /// <summary>
        /// Registering a type again replaces both its creator and its template selector, since the
        /// dictionaries are written through the indexer.
        /// </summary>
        public void RegisterScanImageAdornerViewModelCreator(Type adornerType, Func<IAdorner, IScanImage, NotificationObject> vmCreator, Func<IAdorner, string> templateSelector)
        {
            if (vmCreator == null)
            {
                throw new ArgumentNullException(nameof(vmCreator), $"ViewModel creator is null reference.");
            }

            if (templateSelector == null)
            {
                throw new ArgumentNullException(nameof(templateSelector), $"Datatemplate selector is null reference.");
            }

            // A null adornerType makes the dictionary indexer throw ArgumentNullException.
            _scanImageAdornerViewModelCreators[adornerType] = vmCreator;
            _adornerTemplateSeletctos[adornerType] = templateSelector;
        }

        public void RegisterVisualAdornerViewModelCreator(Type adornerType,
            Func<IAdorner, IVisual, NotificationObject> vmCreator, Func<IAdorner, string> templateSelector)
        {
            if (vmCreator == null)
            {
                throw new ArgumentNullException(nameof(vmCreator), $"ViewModel creator is null reference.");
            }
            if (templateSelector == null)
            {
                throw new ArgumentNullException(nameof(templateSelector), $"Datatemplate selector is null reference.");
            }

            _visualAdornerViewModelCreators[adornerType] = vmCreator;
            _adornerTemplateSeletctos[adornerType] = templateSelector;
        }

        public void RegisterVisualAreaAdornerViewModelCreator(Type adornerType, Func<IAdorner, IVisual, IViewPort, NotificationObject> vmCreator,
            Func<IAdorner, string> templateSelector)
        {
            _visualAreaAdornerViewModelCreators[adornerType] = vmCreator;
            _adornerTemplateSeletctos[adornerType] = templateSelector;
        }

        /// <summary>
        /// Looks up by the exact runtime type, so an adorner whose class derives from a registered
        /// type finds nothing. A null source or an unregistered type returns null rather than
        /// throwing.
        /// </summary>
        public NotificationObject CreateVisualAdornerViewModel(IAdorner source, IVisual visual)
        {
            if (source != null && _visualAdornerViewModelCreators.TryGetValue(source.GetType(), out var vmCreator))
            {
                return vmCreator.Invoke(source, visual);
            }
            return null;
        }

        /// <summary>
        /// Forwards the view port to the creator unchanged; it returns null on the same misses.
        /// </summary>
        public NotificationObject CreateVisualAreaAdornerViewModel(IAdorner source, IVisual visual, IViewPort viewPort)
        {
            if (source != null && _visualAreaAdornerViewModelCreators.TryGetValue(source.GetType(), out var vmCreator))
            {
                return vmCreator.Invoke(source, visual, viewPort);
            }
            return null;
        }

        /// <summary>
        /// Same lookup as CreateVisualAdornerViewModel, against the scan-image creators.
        /// </summary>
        public NotificationObject CreatScanImageAdornerViewModel(IAdorner source, IScanImage scanImage)
        {
            if (source != null && _scanImageAdornerViewModelCreators.TryGetValue(source.GetType(), out var vmCreator))
            {
                return vmCreator.Invoke(source, scanImage);
            }
            return null;
        }

        /// <summary>
        /// Returns string.Empty, not null, when source is null or its type has no selector. The
        /// selector comes from whichever Register call for that type ran last.
        /// </summary>
        public string SelectTemplate(IAdorner source)
        {
            if (source != null && _adornerTemplateSeletctos.TryGetValue(source.GetType(), out var templateselector))
            {
                return templateselector.Invoke(source);
            }
            return string.Empty;
        }

    }
}
