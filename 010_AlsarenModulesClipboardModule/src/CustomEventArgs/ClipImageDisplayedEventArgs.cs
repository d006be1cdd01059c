/*
 * Carries a clip image to event handlers, with an optional list of visual areas and an adorner map
 * keyed by Guid. All three are fixed by the constructor and read-only afterwards.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Modules.ClipboardModule.Models;
using Alsaren.Models.Base;
using System.Collections.Generic;
using Alsaren.Models.Base.VisualAreas;
using System.Windows.Controls;

namespace Alsaren.Modules.ClipboardModule.CustomEventArgs
{
    public class ClipImageDisplayedEventArgs : EventArgs
    {
        #region Construct

        public ClipImageDisplayedEventArgs(ClipImageSource clipImage,
          Dictionary<Guid, IVisualArea> adornerTree = null, IList<IVisualArea> visualAreas = null)
        {
            this.ClipImage = clipImage;
            this.VisualAreas = visualAreas;
            // The map is rebuilt from the caller's entries, so later adds or removes on the
            // caller's dictionary do not show here. A null map becomes an empty one, never null,
            // while VisualAreas keeps a null as given.
            this.AdornerTree = new Dictionary<Guid, IVisualArea>(adornerTree ?? new Dictionary<Guid, IVisualArea>());
        }

        #endregion

        /// <summary>
        /// 呼び出された時点でのイメージング画像。
        /// </summary>
        public ClipImageSource ClipImage
        {
            get;
            private set;
        }

        /// <summary>
        /// 使われるアプリケーションの light weight VisualArea の取得値と設定値。
        /// </summary>
        public IList<IVisualArea> VisualAreas
        {
            get;
        private set;
        }

        /// <summary>
        /// Adorner を構成するオブジェクト群。
        /// </summary>
        public Dictionary<Guid, IVisualArea> AdornerTree
        {
            get;
            private set;
        }
    }
} /* Namespace */
