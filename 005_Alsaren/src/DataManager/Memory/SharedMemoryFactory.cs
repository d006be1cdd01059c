/*
 * Hands out shared-memory objects backed by a heap chosen per platform: a MarshalHeap off Windows
 * and a TrackableHeap on Windows. The three static instances are built when the class is first
 * used; IO and VRD each go through Create, which asks for a 1024000-byte initial heap with maxSize
 * 0.
 */
using System;
using Alsaren.Infrastructure;

namespace Alsaren.DataManager.Memory
{
	public class SharedMemoryFactory
	{
		/// <summary>
		/// Built with a null heap, unlike the two instances below, which get real heaps.
		/// </summary>
		private static SharedMemory _shared = new SharedMemory(null);

		private static ISharedMemory _io = Create("ForIO");

		private static ISharedMemory _vrd = Create("VRDStoreReplay");

		[Obsolete("Each record(including copied record or replayed record) shall has it's own shared memory")]
		public static ISharedMemory Shared
		{
			get
			{
				return _shared;
			}
		}

		public static ISharedMemory IO
		{
			get
			{
				return _io;
			}
		}

		public static ISharedMemory VRD
		{
			get
			{
				return _vrd;
			}
		}

		public static ISharedMemory Create(string name)
		{
			return new SharedMemory(CreateHeap(name, 1024000));
		}

		public static IAlsarenHeap CreateHeap(string name, long sizeInBytes, long maxSize = 0)
		{
			if (!ServiceManager.Os.IsWin())
			{
				return new MarshalHeap(name);
			}else
			{
				return new TrackableHeap(name, sizeInBytes, maxSize);
			} 
		}
	}
}
