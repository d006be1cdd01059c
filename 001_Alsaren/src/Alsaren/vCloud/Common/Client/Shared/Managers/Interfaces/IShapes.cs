using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo.Measure;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// 文字形状的状态
    /// </summary>
    public enum TextShapeState
    {
        /// <summary>
        /// Text shapes move Create, then Start, then Finished as the user types; the explicit
        /// values keep the order comparable.
        /// </summary>
        Create = 0,
        Start = 1,
        Finished = 2,
    }

    /// <summary>
    /// 所有形状的基类接口，所有形状的基类
    /// </summary>
    public interface IShape
    {
        /// <summary>
        /// Bounding region of the shape; Move shifts it along with the shape's points.
        /// </summary>
        RegionRect RegionRect { get; }

        /// <summary>
        /// 形状的偏移
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        void Move(float x, float y);
    }

    /// <summary>
    /// 简单形状的接口，简单的代表该形状只需要用户通过屏幕输入两个点就可以创建
    /// </summary>
    public interface ISimpleShape : IShape
    {
        /// <summary>
        /// 是否是创建完成的状态, 
        /// 添加这个接口的意义是：
        /// 结构化报告的形状需要两次点击时间完成，分别为：
        /// 1. 点击触摸屏创建
        /// 2. 点击开始测量按钮完成
        /// </summary>
        bool IsFinished { get; }

        /// <summary>
        /// 传入一个浮动的坐标，让该形状建立起一个临时的测量图形
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        void AssignRelativeTouchPoint(float x, float y);

        /// <summary>
        /// 判断形状是否可以创建
        /// </summary>
        /// <returns></returns>
        bool CanFinish();

        /// <summary>
        /// 完成创建
        /// </summary>
        void Finished();
    }

    /// <summary>
    /// 文字测量类型，原因：该接口的形状对象在测量过程中属性会随着用户的输入而改变
    /// </summary>
    public interface ITextShape : ISimpleShape
    {
        /// <summary>
        /// Tracks text entry progress separately from IsFinished, since the text can still change
        /// after the shape is placed.
        /// </summary>
        TextShapeState State { get; }

        /// <summary>
        /// 每个形状都需要自己的文本描述
        /// </summary>
        string Text { get; set; }
    }
}
