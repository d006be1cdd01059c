/*
 * 3D mode contract built on IThreeDBase. It reports pre-3D, coordinate readiness, measurability,
 * 4D state and zoom, with change events for zoom, 4D state and measurability, and further events
 * for entering and leaving 4D render and for volume rendering. Callers drive rotation, zoom and
 * ROI editing, and route mouse actions from omni, niche and follicle views. Each mouse action is
 * given a position on the active visual area.
 */
using System;
namespace Alsaren.Models.Base.Modes
{
	public interface IThreeD : IThreeDBase
	{
		bool InPre3D { get; }
		bool CoordinateReady { get; }
		bool CanMeasure { get; }
		BaseState FourDState { get; }
		bool IsZoom { get; set; }

		event EventHandler ZoomStateChanged;
		event EventHandler<StateChangingEventArgs> FourDStateChanging;
		event EventHandler FourDStateChanged;
		event EventHandler Enter4DRender;
		event EventHandler Exit4DRender;
		event EventHandler CanMeasureChanged;
		event EventHandler VolumeRendered;

		void ResetRotate();
		bool Rotate(int delta);
		bool RotateEx(AxisEnum axis, int delta, bool isNeedConvertAxis = false);
		void Zoom(int delta);
		/// <summary>
		/// The edit and fix ROI actions both take an EditRoiOperationEnum and a point on the visual
		/// area.
		/// </summary>
		void PerformEditRoiAction(EditRoiOperationEnum action, Alsaren.DataTypes.DPoint posOnArea);
		void PerformFixRoiAction(EditRoiOperationEnum action, Alsaren.DataTypes.DPoint posOnArea);
		void SetActiveVisualArea(VisualAreas.IVisualArea area);
		void PerformOmniViewMouseAction(OmniViewMouseOperationEnum action, Alsaren.DataTypes.DPoint posOnArea);
		void PerformNicheViewMouseAction(NicheViewMouseOperationEnum action, Alsaren.DataTypes.DPoint posOnArea);
		void PerformFollicleViewMouseAction(FollicleViewMouseOperationEnum action, Alsaren.DataTypes.DPoint posOnArea);
		void BackToPre3D(bool forceToLive);
		void GoToPre3D(bool switchToSingleDisplay = true);
		[Obsolete("Refactor this API")]
		void InitReplay();
		void TouchZoom(float zoomToValue);
		void UploadAcqParams();
		void SwitchRoiControlUnderPre3D();
		bool Clear(bool clearAl);
		Visuals.IRenderDispatcherWait CreateRenderDispatcherWait(IMode mode);
	}
}
