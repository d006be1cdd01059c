namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// 点信息操作枚举
    /// </summary>
    public enum PointAction
    {
        /// <summary>
        /// 预览鼠标进入 
        /// </summary>
        PreviewMouseEnter,

        /// <summary>
        /// 鼠标进入
        /// </summary>
        MouseEnter,

        /// <summary>
        /// 预览鼠标离开 
        /// </summary>
        PreviewMouseLeave,

        /// <summary>
        /// 鼠标挪开
        /// </summary>
        MouseLeave,

        /// <summary>
        /// 预览鼠标移动 
        /// </summary>
        PreviewMouseMove,

        /// <summary>
        /// 鼠标移动
        /// </summary>
        MouseMove,

        /// <summary>
        /// 之前安排鼠标按下 
        /// </summary>
        PreviewMouseDown,

        /// <summary>
        /// 鼠标按下
        /// </summary>
        MouseDown,

        /// <summary>
        /// 长按
        /// </summary>
        MouseDownLong,

        /// <summary>
        /// 预览鼠标弹起 
        /// </summary>
        PreviewMouseUp,

        /// <summary>
        /// 鼠标弹起 
        /// </summary>
        MouseUp,

        /// <summary>
        /// 预览拖动
        /// </summary>
        PreviewDrag,

        /// <summary>
        /// 拖动
        /// </summary>
        Drag,

        /// <summary>
        /// 预览放下
        /// </summary>
        PreviewDrop,

        /// <summary>
        /// 放下
        /// </summary>
        Drop,

        /// <summary>
        /// 预览触摸
        /// </summary>
        PreviewTouchDown,

        /// <summary>
        /// 触摸
        /// </summary>
        TouchDown,

        /// <summary>
        /// 预览触摸移动 
        /// </summary>
        PreviewTouchMove,

        /// <summary>
        /// 触摸移动
        /// </summary>
        TouchMove,

        /// <summary>
        /// 预览触摸起来 
        /// </summary>
        PreviewTouchUp,

        /// <summary>
        /// 触摸起来
        /// </summary>
        TouchUp,

        /// <summary>
        /// 触摸进入
        /// </summary>
        TouchEnter,
        
        /// <summary>
        /// 触摸移走
        /// </summary>
        TouchLeave,
        
        /// <summary>
        /// 我进行一个双重击球的手势.
        /// </summary>
        DoubleTap,

        /// <summary>
        /// 我进行一个开放点击手势.
        /// </summary>
        Tap,

        /// <summary>
        /// 长按手势.
        /// </summary>
        HoldGesture,

        /// <summary>
        /// 鼠标双击
        /// </summary>
        MouseDoubleClick,

        // Written for the build: the names the measure items (013) give these actions, read off how each item
        // handles them (a move, a button release it ignores, the press that places a point, a double click),
        // each joined to the action the views send; the right-button tap and the two drags the items name
        // follow as new members.
        Move = MouseMove, Moving = MouseMove, MouseMoved = MouseMove, DrawShape = MouseMove, Dbclick = MouseMove, Adjust = MouseMove, LButtonTrigger = MouseMove, CursorMove = MouseMove, Hover = MouseMove,
        MouseLeftUp = MouseUp, Up = MouseUp, Cancel = MouseUp, Move2 = MouseUp, MovePoint = MouseUp, Middle = MouseUp, Pick = MouseUp, ContextMenu = MouseUp, LeftDoubleClick = MouseUp, LButtonDoubleClick = MouseUp, None = MouseUp,
        LeftClick = MouseDown, Confirm = MouseDown, Start = MouseDown, ButtonDown = MouseDown, Replace = MouseDown, SingleClick = MouseDown, Click = MouseDown, Down = MouseDown, RightButtonUp = MouseDown, RButtonUp = MouseDown, EndRunning = MouseDown,
        DoubleClick = MouseDoubleClick, Finish = MouseDoubleClick,
        RightTap, Pull, PreciseMove,
        // the visual area's (016) name for the left-button press it forwards
        MouseLeftDown = MouseDown,
        // and the comment window's (016): a held touch, the drop of a palette item, and the touch menu's move as a new member
        TouchHold = HoldGesture, MouseUpForTouchDrag = Drop, TouchMenu = PreciseMove + 1,
        // the client's comment view model (001): the left button's press and release
        LeftButtonDown = MouseDown, LeftButtonUp = MouseUp,
        // the names the 4D touch rotation gives a finger's touch down and up, then its pinch's start and end
        StartTouch = TouchDown, EndTouch = TouchUp, BeginZoom = TouchMenu + 1, EndZoom
    }
}
