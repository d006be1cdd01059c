using System.Reflection;

namespace Alsaren.Infrastructure.Enums
{
    /// <summary>
    /// the enum of  Follicle Edit Mode.
    /// </summary>
    public enum FollicleEditTypeEnum
    {
        /// <summary>
        /// Add Follicle.
        /// </summary>
        Add = 1,
        /// <summary>
        /// Remove Follicle.
        /// </summary>
        Remove = 2,
        /// <summary>
        /// Split Follicle.
        /// </summary>
        Split = 3,
        /// <summary>
        /// Follicle Merge.
        /// </summary>
        Merge = 4,
        /// <summary>
        /// Follicle Init.
        /// </summary>
        Init = 5
    }

    /// <summary>
    /// the enum of  Follicle type.
    /// </summary>
    public enum FollicleTypeEnum
    {
        /// <summary>
        /// Left Follicle .
        /// </summary>
        Left = 0,
        /// <summary>
        /// Right  Follicle.
        /// </summary>
        Right = 1,

    }
    /// <summary>
    /// 确定按钮操作
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum MessageBoxResultExtend
    {
        /// <summary>
        /// 取消操作,对应 IResult.Result ==null
        /// </summary>
        Cancel = 2,

        /// <summary>
        /// 否
        /// </summary>
        No = 7,

        /// <summary>
        /// 无操作；
        /// </summary>
        None = 0,

        /// <summary>
        /// 确认操作,IResult.Result /null或父视图类型 AllResultViewModel
        /// </summary>
        OK = 1,
        /// <summary>
        /// 是
        /// </summary>
        Yes = 6,
        /// <summary>
        /// 重试
        /// </summary>
        Retry = 8,
        Ok = OK,
        Close = Cancel,
        Save = 9,
        // the first button of a box (OK of OK_Cancel), as the hip-angle item (016) names it
        Button1Clicked = OK,
    }

    /// <summary>
    /// 选项组合
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum MessageBoxButtonEnum
    {
        /// <summary>
        /// 确定
        /// </summary>
        Ok = 0,
        /// <summary>
        /// 是,否
        /// </summary>
        YesNo = 1,
        /// <summary>
        /// 确定,取消
        /// </summary>
        OkCancel = 2,
        /// <summary>
        /// 是,否,取消
        /// </summary>
        YesNoCancel = 3,
        /// <summary>
        /// 重试,确定,取消
        /// </summary>
        OkCancelRetry = 4,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel = 5,
        /// <summary>
        /// 显示Close按钮
        /// </summary>
        Close = 6,
        SaveCancel = 7,
        OK = Ok,
        CLOSE = Close,
        OK_CANCEL = OkCancel,
        OK_CANCEL_RETRY = OkCancelRetry,
        YESNO = YesNo,
        YESNOCANCEL = YesNoCancel,
        OKCancel = OkCancel,
        OkButton = Ok,
        OKCancelButton = OkCancel,
        YES = Ok,
        OkOrYesCancelOrNo = YesNo,
        OK_Cancel = OkCancel,
        // the RF data page's delete prompt: Yes deletes, the other button does not
        YesCancel = YesNo,
    }

    /// <summary>
    /// 指定默认按钮
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum MessageBoxDefaultButton
    {
        /// <summary>
        /// Zero-based index of the default button; Button1 is the first button shown.
        /// </summary>
        Button1 = 0,
        Button2 = 1,
        Button3 = 2,
        Button4 = 3,
    }
}
