namespace Alsaren.Infrastructure
{
	/// <summary>
	/// 描述一个profiler函数
	/// <example>
	/// using(var tp = new TimeProfiler())
	/// {
	///		// remember to call EndStatus() when function exit. or called by dispose
	/// }
	/// <remarks>
	///		Timers of starting and ending points cannot be nested
	/// </remarks>
	/// </example>
	/// </summary>
	public class Profiler
	{
		/// <summary>
		/// 控制Profiler级别（Off,Minimum,Verbose，Development，Performance）
		/// 打开Profiler使用于调试
		/// </summary>
		public static ProfilerEnum ProfilerLevel { get; set; }
	}

	/// <summary>
	/// Profiler的抽象机构
	/// </summary>
	public abstract class ProfilerBase
	{
		/// <summary>
		/// 写入Log的字符串
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// 设置Profiler的Message(默认字符串有效）
		/// </summary>
		/// <param name="message">信息</param>
		public ProfilerBase(string message)
		{
			// Stored as given. No formatting is applied, so braces in the text stay literal.
			Message = message;
		}

		/// <summary>
		/// 设置Profiler的Message（调用string.Format）
		/// </summary>
		/// <param name="format">信息格式（例如"Test{0}{1}"）</param>
		/// <param name="args">占位符填充参数</param>
		public ProfilerBase(string format, params object[] args)
		{
			// Any call with one string argument binds to the other constructor, so formatting
			// happens only when args are passed. "Test{0}{1}" with one argument throws
			// FormatException.
			Message = string.Format(format, args);
		}
	}
}
