using System;

namespace Alsaren.DataManager.Memory;

/// <summary>
/// Represents a alsaren heap, which is a wrapper for the windows heap api.
/// </summary>
public interface IAlsarenHeap : IDisposable
{
    /// <summary>
    /// Allocates a memory block in the heap having the specified size in bytes.
    /// </summary>
    /// <param name="sizeInBytes">The requested size in bytes to allocate.</param>
    /// <param name="debugObj">For debugger use</param>
    /// <returns>a pointer to the first byte of the allocated buffer.</returns>
    /// <exception cref="HeapCorruptException">Thrown if the heap has been corrupted.</exception>
    /// <exception cref="OutOfMemoryException">Thrown if an unexpected problem occurs during the heap operation.</exception>
    IntPtr Allocate(long sizeInBytes, object? debugObj = null);

    /// <summary>
    /// Deallocates a memory at the specified block.
    /// </summary>
    /// <param name="address">The memory block to deallocate.</param>
    /// <param name="sizeInBytes">The sizeInBytes of the memory</param>
    /// <returns>true if success, otherwise false.</returns>
    /// <exception cref="ArgumentException">Thrown if a memory does not allocated in this heap.</exception>
    /// <exception cref="HeapCorruptException">Thrown if the heap has been corrupted.</exception>
    void Deallocate(IntPtr address, long sizeInBytes);

    /// <summary>
    /// Gets the win32 handle of the heap.
    /// </summary>
    /// <value>The handle.</value>
    IntPtr Handle { get; }

    /// <summary>
    /// Gets the total heap size
    /// </summary>
    /// <value>The used size .</value>
    long UsedSize { get; }
}
