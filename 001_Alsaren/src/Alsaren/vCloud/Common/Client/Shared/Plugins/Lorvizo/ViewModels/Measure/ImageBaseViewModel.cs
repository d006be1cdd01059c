/*
 * Base for image overlay view models: it fetches the draw manager once and, when asked to start a
 * shape, either lets the subclass create it or shows a translated hint.
 */
using System;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Measure
{
  public abstract class ImageBaseViewModel<T> : ViewModel where T : class, ISimpleShape
  {
    #region Fields

    protected readonly IDrawManager DrawManager;

    #endregion

    #region Constructor

    protected ImageBaseViewModel()
    {
      DrawManager = AppManager.Instance.GetManager<IDrawManager>();
    }

    #endregion

    #region Public Members

    public void StartNewDrawingShape(Type type)
    {
      if (DrawManager.CanDraw)
      {
        CreateShape(type);
        return;
      }

      // Text shapes get the comment hint; any other type gets the measure hint.
      var message = type == typeof(ITextShape) ? TranslateHelper.Translate("DoNotSupportCommentKind") : TranslateHelper.Translate("DoNotSupportMeasureKind");
      AppManager.Instance.GetManager<IUIManager>().ShowHintMessage(message);
    }

    protected abstract void CreateShape(Type type);

    #endregion
  }
}
