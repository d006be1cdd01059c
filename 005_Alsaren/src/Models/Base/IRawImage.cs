/*
 * Raw image contract that publishes a readable list of pinned images with a change event and
 * raises Render events. It attaches to or detaches from render managers through RegisterSource and
 * UnregisterSource, and TryStopRender works per manager. RegisterLayoutHost links the hosting
 * container.
 */
using System;

using Alsaren.DataManager.Render;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base
{
    public interface IRawImage
    {
        IReadableList<IPinnedImage> PinnedImages { get; }

        event EventHandler<CollectionChangedArgs<IPinnedImage>> PinnedImagesChanged;

        event EventHandler<RenderEventArgs> Render;

        /// <summary>
        /// downloadOnly defaults to false when omitted.
        /// </summary>
        void RegisterSource(IRenderManager renderManager, bool downloadOnly = false);

        void UnregisterSource(IRenderManager renderManager);

        bool TryStopRender(IRenderManager renderManager);

        void RegisterLayoutHost(IRawImageContainer visual);
    }

}
