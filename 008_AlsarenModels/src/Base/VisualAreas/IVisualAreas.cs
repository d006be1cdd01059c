/*
 * Declares two contracts for areas inside a visual. ISychroAdornerContainer adds ISychroAdorner
 * instances one at a time or in batches and removes them in batches. IVisualArea exposes the
 * area's id, type, visibility, detail-view switch, serialization need, IViewPort, associated IMode
 * and OriginalVisual. It keeps accessories and adorners in separate collections, each with its own
 * change event. A mode is attached through AssociateMode, which pairs with ModeChanged, and the
 * area is let go through Release.
 */
using System;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using System.Collections.Generic;
using Alsaren.Models.Base.Adorners;

namespace Alsaren.Models.Base.VisualAreas
{

    public interface ISychroAdornerContainer
    {
        void AddSychroAdorner(ISychroAdorner sychroAdorners);

        void AddSychroAdorners(IEnumerable<ISychroAdorner> sychroAdorners);

        void RemoveSychroAdorners(IEnumerable<ISychroAdorner> sychroAdorners);
    }

    public interface IVisualArea
    {
        Boolean DetailView { get; set; }
        String Id { get; }
        Boolean NeedSerialize { get; }
        IReadableList<IAdorner> Accessories { get; }
        NotificationList<IAdorner> Adorners { get; }
        Boolean IsVisible { get; }
        IViewPort ViewPort { get; }
        VisualAreaTypeEnum VisualAreaType { get; }
        IMode Mode { get; }
        IVisual OriginalVisual { get; }

        event EventHandler<CollectionChangedArgs<IAdorner>> AccessoryCollectionChanged;
        event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;
        event EventHandler IsVisibleChanged;
        event EventHandler ModeChanged;
        event EventHandler ViewModeChanged;

        void Release();
        void AssociateMode(IMode mode);
    }
}
