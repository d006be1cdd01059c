using System;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// <see cref="IAdorner"/>创造工厂接口.
    /// </summary>
    /// <example>
    /// <code>
    /// AdornerFactory.RegisterViewModelCreator(typeof(Adorners.Mask),(a,i)=>new ImageViewDisplayViewModel(a as Adorners.Mask,i), b=>"AdornerMaskTemplateKey");
    /// AdornerFactory.RegisterViewModelCreator(typeof(Comments.ProceduresItemControlDataSource), (a, i) => new ProceduresItemControlDataSourceViewModel(a as Comments.ProceduresItemControlDataSource, i), a => "ProceduresItemControlDataSourceDataTemplateKey");
    /// </code>
    /// 
    /// </example>
    public interface IAdornerFactory
    {
        /// <summary> 注册 <see cref="IAdorner"/> 使用 vmCreator 创建一个 vm.
        /// </summary>
        /// <remarks>
        /// 用于没有目标为主的装饰类型.
        /// </remarks>
        void RegisterVisualAdornerViewModelCreator(Type adornerType, Func<IAdorner, IVisual, NotificationObject> vmCreator, Func<IAdorner, string> templateSelector);

        /// <summary>
        /// 注册<see cref ="IAdorner"/> 使用  <paramref name="vmCreator"/> 创建一个 vm.
        /// </summary>
        /// <remarks>
        /// 用于与目标和目标的装饰类型.
        /// </remarks>
        void RegisterVisualAreaAdornerViewModelCreator(Type adornerType, Func<IAdorner, IVisual, IViewPort, NotificationObject> vmCreator, Func<IAdorner, string> templateSelector);

        /// <summary>
        /// 注册 <see cref="IAdorner"/> 使用 <paramref name="vmCreator"/> 创建一个 vm.
        /// </summary>
        /// <remarks>
        /// 用于目标的装饰类型.
        /// </remarks>
        void RegisterScanImageAdornerViewModelCreator(Type adornerType, Func<IAdorner, IScanImage, NotificationObject> vmCreator, Func<IAdorner, string> templateSelector);

        /// <summary>
        /// 使用 <see cref="ViewModelCreators"/> 创建一个 <see cref="IAdorner"/> 的 VM.
        /// </summary>
        /// <remarks>
        /// 用于没有目标为主的装饰类型.
        /// </remarks>
        /// <param name="source">视图接口.</param>
        /// <param name="visual">要创建的 <paramref name="source"/> 的目标.</param>
        /// <returns>一个被创建的VM,或者 <c>null</c> 没有相应的 VM 创建器发现类型的 <paramref name="source"/>.</returns>
        NotificationObject CreateVisualAdornerViewModel(IAdorner source, IVisual visual);

        /// <summary>
        /// 使用 <see cref="VisualAreaViewModelCreators"/> 创建一个 <see cref="IAdorner"/> 的 VM.
        /// </summary>
        /// <remarks>
        /// 用于与目标和目标的装饰类型.
        /// </remarks>
        /// <param name="source">视图接口.</param>
        /// <param name="visual">Target of <paramref name="source"/> to create.</param>
        /// <param name="viewPort">Target of <paramref name="source"/> to creare.</param>
        /// <returns>一个被创建的VM,或者 <c>null</c> 没有相应的 VM 创建器发现类型的 <paramref name="source"/>.</returns>
        NotificationObject CreateVisualAreaAdornerViewModel(IAdorner source, IVisual visual, IViewPort viewPort);

        /// <summary>
        /// 使用 <see cref="ScanImageViewModelCreators"/> 创建一个 <see cref="IAdorner"/> 的 VM.
        /// </summary>
        /// <remarks>
        /// 用于目标的装饰类型.
        /// </remarks>
        /// <param name="source">视图接口.</param>
        /// <param name="sacnImage">要创建的 <paramref name="source"/> 的目标.</param>
        /// <returns>一个被创建的VM,或者 <c>null</c> 没有相应的 VM 创建器发现类型的 <paramref name="source"/>.</returns>
        NotificationObject CreatScanImageAdornerViewModel(IAdorner source, IScanImage sacnImage);

        /// <summary>
        /// 使用<see cref="TemplateSelectors"/>选择 <see cref="IAdorner"/>的<see cref="DataTemplate"/>.
        /// </summary>
        /// <param name="source">视图接口.</param>
        /// <returns>模板键. 或者 <c>null</c> 没有相应的模板选择器发现类型的 <paramref name="source"/>.</returns>
        string SelectTemplate(IAdorner source);
    }
}
