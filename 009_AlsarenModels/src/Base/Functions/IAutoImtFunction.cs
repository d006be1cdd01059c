/*
 * Declares a named function that reports whether it runs and exposes a settable AutoIMTState
 * phase.
 */
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public enum AutoIMTState
    {
        None = 0,
        PreRunning, // 预热态
        Running,    // 绘制态
    }
    public interface IAutoImtFunction : IFunction, INamedObject<string>
    {
        bool IsRunning { get; }

        AutoIMTState ImtState { get; set; }
    }
}
