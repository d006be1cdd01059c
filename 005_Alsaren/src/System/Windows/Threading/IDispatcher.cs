/*
 * Abstracts a WPF-style dispatcher. IDispatcher offers a thread-access check, BeginInvoke and
 * Invoke overloads with and without a VDispatcherPriority, message pumping and waiting, and
 * factories for delay actions, timers and wait actions. IDelayAction, IDispatcherTimer,
 * IWaitHandle and IDispatcherWaitAction describe the objects those members return or accept.
 * VDispatcherPriority stands in for WPF's own priority type in every signature here.
 */
using System;
using System.Windows.Threading;

namespace System.Windows.Threading
{
	public interface IDispatcher
	{
		bool CheckAccess();

		/// <summary>
		/// The typed overloads carry one or two arguments; anything else goes through the Delegate
		/// form with params object[].
		/// </summary>
		void BeginInvoke(VDispatcherPriority priority, System.Action method);
		void BeginInvoke<T>(VDispatcherPriority priority, Action<T> method, T arg);
		void BeginInvoke<T1, T2>(VDispatcherPriority priority, Action<T1, T2> method, T1 arg1, T2 arg2);
		void BeginInvoke(VDispatcherPriority priority, Delegate method, params object[] args);

		void Invoke(System.Action method);
		T2 Invoke<T1, T2>(Func<T1, T2> method, T1 arg);
		void Invoke<T>(Action<T> method, T arg);
		void Invoke<T1, T2>(Action<T1, T2> method, T1 arg1, T2 arg2);
		TResult Invoke<T1, T2, TResult>(Func<T1, T2, TResult> method, T1 arg1, T2 arg2);
		void Invoke(Delegate method, params object[] args);

		/// <summary>
		/// The Invoke overloads without a priority leave it to the implementation; Invoke2 differs
		/// from the Delegate overload only in returning an object.
		/// </summary>
		void Invoke(VDispatcherPriority priority, Action method);
		void Invoke<T>(VDispatcherPriority priority, Action<T> method, T arg);
		void Invoke<T1, T2>(VDispatcherPriority priority, Action<T1, T2> method, T1 arg1, T2 arg2);
		void Invoke(VDispatcherPriority priority, Delegate method, params object[] args);
		TResult Invoke<TResult>(VDispatcherPriority priority, Func<TResult> method);
		TResult Invoke<T, TResult>(VDispatcherPriority priority, Func<T, TResult> method, T arg);

		object Invoke2(VDispatcherPriority priority, Delegate method, params object[] args);

		/// <summary>
		/// The delay comes as a TimeSpan here or as whole milliseconds in the next overload, and
		/// onBeginInvoking and onCancel default to null.
		/// </summary>
		IDelayAction CreateDelayAction(TimeSpan delayTime, VDispatcherPriority priority, Action action, Action onBeginInvoking = null, Action onCancel = null);

		IDelayAction CreateDelayAction(Int32 delayAsMs, VDispatcherPriority priority, Action action, Action onBeginInvoking = null, Action onCancel = null);

		/// <summary>
		/// Timers, UnsafeWait and DoEvents default to Background priority.
		/// </summary>
		IDispatcherTimer CreateTimer(VDispatcherPriority priority = VDispatcherPriority.Background);

		IDispatcherTimer CreateTimer(TimeSpan interval, VDispatcherPriority priority = VDispatcherPriority.Background);

		bool UnsafeWait(Double intervalAsSeconds, VDispatcherPriority priority = VDispatcherPriority.Background, bool dispatchProtection = true);

		/// <summary>
		/// Every call site compiles with an obsolete warning carrying this message.
		/// </summary>
		[Obsolete("Shall not use it. Try to design async strategy, or use DoModalAction+UnsafeWait")]
		void DispatcherWait(Double intervalAsSeconds, VDispatcherPriority priority = VDispatcherPriority.Background);
		void DoEvents(VDispatcherPriority priority = VDispatcherPriority.Background);

		void Wait(IWaitHandle waitSignal);

		IDispatcherWaitAction CreateDispatcherWaitAction();
	}


	public interface IDelayAction
	{
		void BeginInvoke();

		object Tag { get; set; }

		bool Pending { get; }
		bool IsBeginInvoking { get; }

		void Cancel();
	}

	public interface IDispatcherTimer
	{
		void Start();

		event EventHandler Tick;

		TimeSpan Interval { get; set; }

		bool IsEnabled { get; set; }

		object Tag { get; set; }

		void Stop();
	}

	public interface IWaitHandle
	{
		bool Continue { get; }
	}

	public interface IDispatcherWaitAction
	{
		void BeginWait(TimeSpan timeout);

		void Commit();

		void EndWait();
	}

	/// <summary>
	/// The numbers match WPF's DispatcherPriority, which also defines ContextIdle as 3 and DataBind
	/// as 8; those two are not declared here, so conversion by value keeps each meaning.
	/// </summary>
	public enum VDispatcherPriority
	{
		// WPF  Priority from low to high
		SystemIdle = 1,
		ApplicationIdle = 2,

		Background = 4, // start/stop scan

		Input = 5,
		Loaded = 6,
		Render = 7,
		Normal = 9, //button click event

		Send = 10
	}
}
