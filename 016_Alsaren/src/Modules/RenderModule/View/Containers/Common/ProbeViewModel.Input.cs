// Written for the build: the handlers the partial VisualAreaViewModel (ProbeViewModel.cs) wires to its press, tap,
// hold and touch commands and does not hold. Presses, taps and holds go through its HandleMouseDown to the render
// service as the point action of their kind (a touch landing as TouchDown, which its readers take); a touch leaving
// the area is sent as its move and up handlers send theirs.
namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    public partial class VisualAreaViewModel
    {
        private void OnMouseDownCommandExecute(object e)
        {
            HandleMouseDown(e, PointAction.MouseLeftDown, _renderService.SetPosition);
        }

        private void OnPreviewMouseDownCommandExecute(object e)
        {
            HandleMouseDown(e, PointAction.PreviewMouseDown, _renderService.SetPosition);
        }

        private void OnTapCommandExecute(object e)
        {
            HandleMouseDown(e, PointAction.Tap, _renderService.SetPosition);
        }

        private void OnHoldGestureCommandExecute(object e)
        {
            HandleMouseDown(e, PointAction.HoldGesture, _renderService.SetPosition);
        }

        private void OnPreviewTouchDownCommandExecute(object e)
        {
            HandleMouseDown(e, PointAction.TouchDown, _renderService.SetPosition);
        }

        private void OnTouchLeaveCommandExecute(object e)
        {
            var point = new System.Windows.Point();
            if (ParseMousePoint(e, ref point))
            {
                _renderService.SetPosition(CreatePointInfo(point, MouseLocation, PointAction.TouchLeave));
            }
        }
    }
}
