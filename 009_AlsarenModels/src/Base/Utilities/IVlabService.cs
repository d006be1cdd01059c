/*
 * Controls a capture service through a nullable gRPC server port, which is enabled with a port
 * number and disabled again. Each capture start takes buffer, dump, trigger and timing settings
 * and returns a TaskProxy, and StopCapture accepts an optional Task.
 */
using System;
using System.Threading.Tasks;
using Alsaren.DataManager.Utilities;
using Alsaren.Interfaces;

namespace Alsaren.Models.Base.Utilities
{
	public interface IVlabService
	{
		int? GrpcServerPort { get; }
		void Disable();
		void Enable(int port);
		IVlabStatus GetStatus();
		/// <summary>
		/// Only this overload takes a NativeArray for frames; the save overloads take a frame count
		/// and a folder path instead.
		/// </summary>
		global::UtilityService.TaskProxy StartCapture(long bufferCapacity, int dumpMode, bool isFocus, int minGpuCopySize, int trigMode, float timeSpanSecond, NativeArray frames);

		global::UtilityService.TaskProxy StartCaptureandSave(long bufferCapacity, int dumpMode, int minGpuCopySize, int trigMode,
			float timeSpanSecond, int frames, string folderPath);

		global::UtilityService.TaskProxy StartCaptureAndSave(long bufferCapacity, int dumpMode, bool isFocus, int minGpuCopySize, int trigMode,
			float timeSpanSecond, int frames, string folderPath, int scanMode, Action<global::UtilityService.TaskProxy> continueWithAction = null);

		void StopCapture(Task proxy = null);
	}
}
