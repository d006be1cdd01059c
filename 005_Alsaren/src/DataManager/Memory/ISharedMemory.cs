using System;
namespace Alsaren.DataManager.Memory;

/// <summary>
/// Interface for the SharedMemory class.
/// </summary>
public interface ISharedMemory : IDisposable
{
    /// <summary>
    /// Allocates a memory block having the specified size (in bytes).
    /// </summary>
    /// <param name="size">The size in bytes.</param>
    /// <returns>the pointer to the allocated memory</returns>
    /// <exception cref="OutOfMemoryException">Thrown if the heap failed to create.</exception>
    IntPtr Allocate(long size, object? debugObj = null);

    /// <summary>
    /// Reset the memory
    /// Not applicable on non-recyclable memory, such as facs and record
    /// </summary>
    bool Reset();

    /// <summary>
    /// Frees the memory at the specified address.
    /// </summary>
    /// <param name="address">The address to free.</param>
    /// <param name="size">Size of the memory block.</param>
    void Free(IntPtr address, long size);

    /// <summary>
    /// Verifies the allocated block (for debugging).
    /// </summary>
    /// <param name="address">The address.</param>
    /// <param name="size">Size of the memory.</param>
    /// <param name="callerName">Debug information about the caller, for example "File.cs : 43" -> but still better would be File.cs : GetColorFunc()-43</param>
    /// <returns>if the block was OK. </returns>
    /// <exception cref="InvalidOperationException">Thrown if heap operation failed.</exception>
    /// <exception cref="ApplicationException">Thrown if the memory was already allocated. </exception>
    bool VerifyHeap(IntPtr address, long size, string callerName);

    /// <summary>
    /// Get the memory size pointed to by handle
    /// </summary>
    /// <param name="address">Memory block address.</param>
    /// <returns>The memory block size.</returns>
    long getAllocatedSize(IntPtr address);

    /// <summary>
    /// Dump memory information, for debugging only
    /// </summary>
    void Dump();

    /// <summary>
    /// Gets the heap object.
    /// </summary>
    /// <value>The head object.</value>
    IAlsarenHeap Heap { get; }
}
