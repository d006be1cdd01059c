using System.Windows;
using Alsaren.Models.Base.Utilities;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base
{
    /// <summary>
    /// Visual布局结构
    /// </summary>
    public interface IVisualLayoutSchema : IWidget
    {
        /// <summary>
        /// 返回当前布局的副本.
        /// </summary>
        VisualLayout UpdateLayout();
    }
}
