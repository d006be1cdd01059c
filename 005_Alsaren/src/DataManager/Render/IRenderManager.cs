using System;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure.Interfaces;
using Alsaren.DataManager.Processing;
using Alsaren.DataManager.Utilities;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataManager.Render;

/// <summary>
/// Interface for the RenderManager class.
/// </summary>
public interface IRenderManager
{
    /// <summary>
    /// Occurs when the origo changes.
    /// </summary>
    event EventHandler<BitmapInitializeEventArgs>? BitmapRenderOrigoChanged;

    /// <summary>
    /// Occurs when the bitmap changes.
    /// </summary>
    event EventHandler<BitmapInitializeEventArgs>? BitmapInitialized;

    /// <summary>
    /// Occurs when the bitmap is unregistered.
    /// </summary>
    event EventHandler<BitmapOwnerUnregisterEventArgs>? BitmapOwnerUnregistered;

    /// <summary>
    /// Occurs when finished rendering.
    /// </summary>
    event EventHandler? RenderFinished;

    /// <summary>
    /// Occurs when a Render is requested.
    /// </summary>
    event EventHandler<RenderRequestEventArgs>? RenderRequested;

    /// <summary>
    /// Gets the process manager.
    /// </summary>
    /// <value>The process manager.</value>
    IProcessManager ProcessManager { get; }

    /// <summary>
    /// Gets or sets the visual render pause.
    /// </summary>
    /// <value>The visual render pause object.</value>
    IVisualRenderPause? VisualRenderPause { get; set; }

    /// <summary>
    /// Clears a color bitmap with value ALSAREN_BACKGROUND_COLOR.
    /// </summary>
    /// <param name="bitmap">The bitmap.</param>
    void ClearBitmapData(BitmapInfo bitmap);

    /// <summary>
    /// Clears the render area.
    /// </summary>
    /// <param name="renderId">The render id.</param>
    void ClearRenderRegion(IVisualizer renderId);

    /// <summary>
    /// Initialize the IRenderManager part of the render class.
    /// Shall only be called once, or you accept memory leaks and bugs! (will just be replaced in the next version)
    /// </summary>
    /// <param name="viewPortRect">Display area for the application.</param>
    /// <exception cref="ArgumentNullException">Thrown if any parameter is NULL.</exception>
    void Initialize(IntRect viewPortRect);

    /// <summary>
    /// Registers the bitmap that the visualizers render into.
    /// </summary>
    void SetBitmapData(BitmapInfo bitmap);

    /// <summary>
    /// Sets the rectangle where this visualizer draws, inside the viewport given to Initialize.
    /// </summary>
    void SetRenderRegion(IVisualizer renderId, IntRect rect);

    /// <summary>
    /// Another render manager that should finish rendering before the BitBlt.
    /// </summary>
    /// <param name="secondaryRenderManager">The secondary render manager.</param>
    void SetSecondaryRenderManager(IRenderManager secondaryRenderManager);

    /// <summary>
    /// Method that determines gamma handling.
    /// Should be a soft gamma if not supported by the current hardware.
    /// </summary>
    bool SupportSoftGamma();

    /// <summary>
    /// Updates this instance to have a updated display.
    /// </summary>
    void UpdateDisplay();

    /// <summary>
    /// Update soft gamma if not supported by HW.
    /// </summary>
    /// <param name="destination">Destination buffer.</param>
    /// <param name="source">Source buffer.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    void UpdateSoftGamma(IntPtr destination, IntPtr source, int width, int height);

    /// <summary>
    /// Bitmap数据cv的管理模块发生了变化，注销该数据，渲染模块不再维护. <see cref="IVisualizer"/>
    /// </summary>
    void BitmapOwnerUnregister(IVisualizer bitmapOwner);

    /// <summary>
    /// 获取所有渲染的bitmap信息.
    /// </summary>
    List<BitmapInfo> GetBitmapInfos();

    /// <summary>
    /// cbi是否有融合图像.
    /// </summary>
    /// <returns></returns>
    bool IsCBIFusion();

    /// <summary>
    /// Has no documentation; use it as the property stands.
    /// </summary>
    int CheckGray { get; }
}
