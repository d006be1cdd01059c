/*
 * Contract for a visual area. An area has an id, a view port, a type, an associated mode and an
 * original visual. It keeps adorners and accessories, each with its own collection-change event,
 * and tracks visibility and detail view. It also flags zoom and associate areas, and can associate
 * a mode or release itself.
 */
using System;
using Alsaren.Enums;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ViewPorts;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.VisualAreas
{
	public interface IVisualArea
	{
		bool DetailView { get; set; }
		string Id { get; }
		bool NeedSerialize { get; }
		IReadableList<IAdorner> Accessories { get; }
		NotificationList<IAdorner> Adorners { get; }
		bool IsVisible { get; }
		IViewPort ViewPort { get; }
		VisualAreaTypeEnum VisualAreaType { get; }
		IMode Mode { get; }
		IVisual OriginalVisual { get; }
		bool IsZoomArea { get; }

		bool IsAssociateArea { get; }
		event EventHandler<CollectionChangedArgs<IAdorner>> AccessoryCollectionChanged;
		event EventHandler<CollectionChangedArgs<IAdorner>> AdornerCollectionChanged;
		event EventHandler IsVisibleChanged;
		event EventHandler ModeChanged;
		event EventHandler ViewModeChanged;

		void Release();

		void AssociateMode(IMode mode);
	}
}
