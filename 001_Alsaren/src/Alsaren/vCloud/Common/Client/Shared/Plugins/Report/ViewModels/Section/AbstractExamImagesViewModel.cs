/*
 * Base for image tabs of a report. It builds Images from the report images of one ImageType and
 * marks as selected those that ReportInfo already lists. Report selections of that type that have
 * no mapped name and no matching image are collected separately in OtherUserSelectedImages. After
 * that it listens to the local exam image manager and hands each added image to the virtual
 * LocalImageArrived, which subclasses override to filter and append. Double-clicking an image
 * opens a page showing its bytes. Dispose detaches the listener.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    using ImageInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ImageInfo;

    /// <summary>
    /// 带有image的tabcontrol使用的abstract类，实现image通用的初始化，添加等动作
    /// </summary>
    public abstract class AbstractExamImagesViewModel : TabItemViewModel
    {
        #region Private Fields

        /// <summary>
        /// Protected so that subclasses can add to Images through its MainDispatcher.
        /// </summary>
        protected readonly IPlatformManager _platformManager;
        /// <summary>
        /// Kept so that Dispose can unsubscribe from the same manager instance.
        /// </summary>
        private readonly ILocalExamImageManager _localExamImageManager;

        #endregion Private Fields

        #region Public Commands

        /// <summary>
        /// Expects an ExamImageViewModel as its parameter and ignores any other kind.
        /// </summary>
        public ICommand DoubleClickImageCommand { get; }

        #endregion Public Commands

        #region Public Properties

        /// <summary>
        /// 图片集合
        /// </summary>
        public ObservableCollection<ExamImageViewModel> Images { get; private set; }

        /// <summary>
        /// 所有UserSelectedImages的集合
        /// </summary>
        public List<ExamImageViewModel> OtherUserSelectedImages { get; private set; }

        #endregion Public Properties

        #region Protected Constructors

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="actionDescription">ActionDescription</param>
        /// <param name="reportData">ReportData</param>
        /// <param name="imageType">要获取的图片类型</param>
        protected AbstractExamImagesViewModel(string actionDescription, ReportData reportData, ImageType imageType)
            : base(actionDescription)
        {
            // Runs before _platformManager is assigned and before the subscription, so Initialize
            // must not use either of them. Local images added before the subscription line below
            // are not received.
            Initialize(reportData, imageType);
            DoubleClickImageCommand = new RelayCommand(OnExecuteDoubleClickImage);
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _localExamImageManager = AppManager.Instance.GetManager<ILocalExamImageManager>();
            // Keeps this instance referenced by the manager until Dispose removes the handler.
            _localExamImageManager.LocalExamImageCollectionChanged += OnLocalExamImageCollectionChanged;
        }

        #endregion Protected Constructors

        #region Private Methods

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="reportData"></param>
        /// <param name="imageType"></param>
        private void Initialize(ReportData reportData, ImageType imageType)
        {
            OtherUserSelectedImages = new List<ExamImageViewModel>();
            Images = new ObservableCollection<ExamImageViewModel>();
            ReportInfo reportInfo = reportData.ReportInfo;
            // A deferred query: each later enumeration re-filters reportData.Images.
            IEnumerable<ImageInfo> typedImages = reportData.Images.Where(i => i.Type == imageType);
            foreach (ImageInfo image in typedImages)
            {
                // An image is preselected when any ReportInfo image has the same name, or when its
                // name maps through ImageMappingManager.GetImageName to this image's name.
                ExamImageViewModel svm = new ExamImageViewModel
                {
                    Name = image.Name,
                    ImageBytes = image.ImageBuffer.GetBytes(),
                    IsSelected = reportInfo.Images.Any(q => q.Name == image.Name || ImageMappingManager.GetImageName(q.Name) == image.Name)
                };
                Images.Add(svm);
            }

            // Enumerates the deferred typed-image query again to get the names of the images that
            // exist.
            IEnumerable<string> imageNames = typedImages.Select(i => i.Name);
            // Keeps selections of this type whose mapped name is null or empty and whose name is
            // not among the existing images, meaning images the report selected but the data
            // cannot supply.
            IEnumerable<ImageInfo> otherSelectedImage = reportInfo.Images.Where(i => i.Type == imageType && String.IsNullOrEmpty(ImageMappingManager.GetImageName(i.Name)) && !imageNames.Contains(i.Name));
            // Count() and ElementAt(i) each re-run the deferred query, and each iteration does so
            // again.
            for (int i = 0; i < otherSelectedImage.Count(); i++)
            {
                ImageInfo image = otherSelectedImage.ElementAt(i);
                ExamImageViewModel svm = new ExamImageViewModel
                {
                    Name = image.Name,
                    ImageBytes = image.ImageBuffer?.GetBytes()
                };
                OtherUserSelectedImages.Add(svm);
            }
        }

        /// <summary>
        /// Async void command handler. IsBusy stays true while the page is shown and is reset in
        /// finally, even after an error.
        /// </summary>
        private async void OnExecuteDoubleClickImage(object o)
        {
            try
            {
                IsBusy = true;
                if (o is ExamImageViewModel image)
                {
                    await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<ILocalExamImagePageViewModel>(new LocalExamImagePageViewModel(image.ImageBytes), false, false);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so that the command never throws to the UI.
                Logger.WriteLineError(string.Format("Show teaching page ex :{0}", ex));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 获取LocalExamImageManager中的图片添加到images
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnLocalExamImageCollectionChanged(object sender, CollectionChangedArgs<LocalExamImage> args)
        {
            // Only additions are handled; removed items are ignored.
            if (args.AddedItems != null)
            {
                foreach (LocalExamImage localExamImage in args.AddedItems)
                {
                    LocalImageArrived(localExamImage);
                }
            }
        }

        /// <summary>
        /// Does nothing by default. The subclasses decide which local images to accept and add them
        /// through MainDispatcher.
        /// </summary>
        protected virtual void LocalImageArrived(LocalExamImage localExamImage)
        {
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribes before the base dispose so that no further images arrive and the
            // manager releases this instance.
            _localExamImageManager.LocalExamImageCollectionChanged -= OnLocalExamImageCollectionChanged;
            base.Dispose();
        }

        #endregion Private Methods
    }
}
