/*
 * Keeps AnnotationShapes in step with the carotid annotation features reported through
 * CarotidMeasureManager. The constructor subscribes to its collection-changed event and DoDispose
 * unsubscribes, so the handler runs only while the view model is alive. Each change first drops
 * the shapes whose feature was removed, then adds a text or icon shape for each added feature,
 * marking the previously last shape finished before every addition.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.Infrastructure.DataTypes;
using vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Shapes;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.Modules.CommentModule;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Comment
{
    /// <summary>
    /// 颈动脉注释ViewModel
    /// </summary>
    public class AnnotationCarotidAreaViewModel : CanvasBaseViewModel
    {
        /// <summary>
        /// 获取图解的集合
        /// </summary>
        public ObservableCollection<AnnotationShapeBaseViewModel> AnnotationShapes { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public AnnotationCarotidAreaViewModel()
        {
            CarotidMeasureManager.CarotidFeatureCollectionChanged += OnCarotidAnnotationFeatureCollectionChanged;
            AnnotationShapes = new CustomObservableCollection<AnnotationShapeBaseViewModel>();
        }

        /// <summary>
        /// 注释的 <see cref="Features"/> 集合改变.
        /// </summary>
        private void OnCarotidAnnotationFeatureCollectionChanged(
            object sender,
            CollectionChangedArgs<ICarotidFeature> e)
        {
            if (e.RemovedItems != null)
            {
                // Only the first shape whose AnnotationFeature equals the removed feature is taken
                // out; a removed feature with no shape is ignored.
                foreach (var feature in e.RemovedItems)
                {
                    var temp = AnnotationShapes.FirstOrDefault(shape => shape.AnnotationFeature == feature);
                    if (temp != null)
                    {
                        AnnotationShapes.Remove(temp);
                    }
                }
            }

            if (e.AddedItems != null)
            {
                // Removals run before additions, so a feature that is both removed and added in
                // one change ends up with a fresh shape.
                foreach (var feature in e.AddedItems)
                {
                    /*每次添加都结束上一个图解*/
                    SetLastOneFinished();

                    /*区分输入图解*/
                    if (feature is AnnotationInputFeature inputFeature)
                    {
                        // An input feature becomes a text shape that opens in editing mode and is
                        // already marked finished.
                        AnnotationShapes.Add(
                            new AnnotationTextViewModel(inputFeature)
                                {
                                    IsEditing = true,
                                    IsFinished = true
                                });
                        continue;
                    }

                    /*区分文字图解*/
                    if (feature is AnnotationTextFeature textFeature)
                    {
                        // A text feature whose annotation data is null gets no shape, and the
                        // continue keeps it from reaching the icon check.
                        var annotation = (TextAnnotation)textFeature.AnnotationData;
                        if (annotation != null)
                        {
                            AnnotationShapes.Add(
                                new AnnotationTextViewModel(textFeature)
                                    {
                                        Text = annotation.Content,
                                        IsEditing = false
                                    });
                        }
                        continue;
                    }

                    /*区分icon图解*/
                    if (feature is AnnotationIconFeature annotationIconFeature)
                    {
                        // An icon feature with null icon data adds no shape, and features matching
                        // none of the three types add none either, although the previous last
                        // shape has already been finished for them.
                        var arrow = (Arrow)annotationIconFeature.AnnotationIconData;
                        if (arrow != null)
                        {
                            AnnotationShapes.Add(new AnnotationIconViewModel(arrow, annotationIconFeature));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 结束最后一个文字图解.
        /// </summary>
        public void SetLastOneFinished()
        {
            // An empty collection returns early, so nothing is marked.
            if (this.AnnotationShapes.Count < 1)
            {
                return;
            }

            var lastOne = this.AnnotationShapes.LastOrDefault();
            if (lastOne != null)
            {
                lastOne.IsFinished = true;
            }
        }

        /// <summary>
        /// 释放资源.
        /// </summary>
        protected override void DoDispose()
        {
            // Unsubscribing before base disposal stops the manager from calling back into a
            // disposed view model.
            CarotidMeasureManager.CarotidFeatureCollectionChanged -= OnCarotidAnnotationFeatureCollectionChanged;

            base.DoDispose();
        }
    }
}
