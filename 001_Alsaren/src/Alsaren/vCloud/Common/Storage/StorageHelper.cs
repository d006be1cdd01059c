/*
 * Uploads data to storage and downloads it again through a ClientLeaf built from the caller's
 * ITcpCreator. Each public method creates its own leaf and closes it in a finally block, so calls
 * share no connection state. Uploads send StoreFileRequest blocks of at most BlockSize bytes, each
 * tagged with its index and the total block count, and return the FileToken from the reply to the
 * last block. Downloads send one GetFileRequest for a token and save each GetFileSuccess result,
 * either into memory or into a file. Every operation has a sync and an async form with the same
 * logic, and progress is reported as a fraction up to 1.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Protocol.Messages.Client.Storage;
using Alsaren.IUS.Common.Transfer;
using Alsaren.vCloud.Protocol.Messages.Common;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Storage
{
    public class StorageHelper
    {
        /// <summary>
        /// Largest block sent in one StoreFileRequest: 4 MiB, which is 4,194,304 bytes. Data of
        /// this size or less goes in a single request, and larger data is split.
        /// </summary>
        private const int BlockSize = 1024 * 1024 * 4;

        #region UploadFile

        /// <summary>
        /// Uploads an in-memory byte array and returns the FileToken from the server, or null when
        /// cancellation is seen before a block is sent. It throws InvalidOperationException when a
        /// reply is not a StoreFileSuccess.
        /// </summary>
        public static string UploadFile(ITcpCreator creator, byte[] fileData, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            // A fresh leaf is made for each call, and the finally block closes it whether the
            // upload returns, is cancelled or throws.
            var storageLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, creator);
            try
            {
                using (var stream = new MemoryStream(fileData))
                {
                    // Data of exactly BlockSize bytes still takes this single-request path, so the
                    // split path only runs for longer data and count there is at least 1.
                    if (stream.Length <= BlockSize)
                    {
                        // The cast to int cannot lose data here because Length is at most
                        // BlockSize.
                        int fileSize = (int)stream.Length;
                        var blockData = new byte[fileSize];
                        stream.Read(blockData, 0, fileSize);
                        // In this branch the whole payload fits in one block, so it is wrapped
                        // once and sent as it is.
                        var blockBuffer = new ByteBuffer(blockData);

                        var token = storageLeaf.ApplyToken();
                        // Sent as block 0 of a total of 1. If the reply is not a StoreFileSuccess,
                        // control falls through to the "Store file failed." exception below rather
                        // than to "Store file error".
                        if (StoreFileSuccess.Convert(storageLeaf.Send(token, new StoreFileRequest(blockBuffer, 0, 1), 1000 * 10)) is StoreFileSuccess success)
                        {
                            progress?.Invoke(1);
                            return success.FileToken;
                        }
                    }
                    else
                    {
                        int size = (int)stream.Length;
                        // count is the number of full blocks, and totalCount adds one block for
                        // any remainder. For example, 10 MiB (10,485,760 bytes) gives count 2, a
                        // remainder of 2,097,152 and totalCount 3, while exactly 8 MiB gives count
                        // 2 and totalCount 2.
                        int count = size / BlockSize;
                        int totalCount = size % BlockSize == 0 ? count : count + 1;

                        // Only full blocks are sent here, with indexes 0 to count - 1. Any
                        // remainder is sent after the loop with index totalCount - 1.
                        for (int i = 0; i < count; i++)
                        {
                            // Cancellation returns null instead of throwing. It is checked only
                            // before each block, so this code never interrupts a send that has
                            // already started.
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                return null;
                            }

                            // Each full block gets a new BlockSize buffer filled from the stream's
                            // current position, which moves forward with each read.
                            var blockData = new byte[BlockSize];
                            stream.Read(blockData, 0, BlockSize);
                            var blockBuffer = new ByteBuffer(blockData);

                            var token = storageLeaf.ApplyToken();
                            // Each block gets its own token from ApplyToken and carries its index
                            // together with totalCount.
                            if (StoreFileSuccess.Convert(storageLeaf.Send(token, new StoreFileRequest(blockBuffer, i, totalCount), 1000 * 10)) is StoreFileSuccess success)
                            {
                                // Progress is reported after each confirmed full block. With
                                // totalCount 3 this reports 1/3 and then 2/3, and the remainder
                                // block later reports 1.
                                progress?.Invoke((i + 1.0) / totalCount);
                                // stop is true only when the data divides evenly and this is the
                                // last full block, and then this reply's FileToken is the result.
                                // Tokens in earlier replies are ignored.
                                var stop = totalCount == count && i == count - 1;
                                // Once every full block is sent, size holds only the remainder:
                                // 2,097,152 for 10 MiB and 0 for 8 MiB.
                                size -= BlockSize;
                                if (stop)
                                {
                                    return success.FileToken;
                                }
                            }
                            else
                            {
                                // A failed reply to any block ends the whole upload, and the
                                // blocks already sent are not resent.
                                throw new InvalidOperationException("Store file error");
                            }
                        }

                        // Reached with a positive size only when there is a remainder, which is
                        // when totalCount is count + 1.
                        if (size > 0)
                        {
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                return null;
                            }

                            // The last block is sized to the remainder rather than to BlockSize,
                            // so it carries only real data.
                            var blockData = new byte[size];
                            stream.Read(blockData, 0, size);
                            var blockBuffer = new ByteBuffer(blockData);

                            var token = storageLeaf.ApplyToken();
                            // Sent with the last index, totalCount - 1, and its reply supplies the
                            // file token.
                            if (StoreFileSuccess.Convert(storageLeaf.Send(token, new StoreFileRequest(blockBuffer, totalCount - 1, totalCount), 1000 * 10)) is StoreFileSuccess success)
                            {
                                progress?.Invoke(1);
                                return success.FileToken;
                            }
                            else
                            {
                                throw new InvalidOperationException("Store file error");
                            }
                        }
                    }
                    // Reached only when the single-request reply is not a StoreFileSuccess,
                    // because every path of the split branch returns or throws.
                    throw new InvalidOperationException("Store file failed.");
                }
            }
            finally
            {
                storageLeaf.Close();
            }
        }

        /// <summary>
        /// Async form of the byte-array upload, with the same block, cancellation and token rules.
        /// Each block's SendAsync is awaited before the next block is read, so blocks go out one at
        /// a time and in order.
        /// </summary>
        public static async Task<string> UploadFileAsync(ITcpCreator creator, byte[] fileData, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var storageLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, creator);
            try
            {
                using (var stream = new MemoryStream(fileData))
                {
                    if (stream.Length <= BlockSize)
                    {
                        int fileSize = (int)stream.Length;
                        var blockData = new byte[fileSize];
                        stream.Read(blockData, 0, fileSize);
                        var blockBuffer = new ByteBuffer(blockData);

                        var token = storageLeaf.ApplyToken();
                        // As in the sync form, a reply that is not a StoreFileSuccess falls
                        // through to "Store file failed."
                        if (StoreFileSuccess.Convert(await storageLeaf.SendAsync(token, new StoreFileRequest(blockBuffer, 0, 1), 1000 * 10)) is StoreFileSuccess success)
                        {
                            progress?.Invoke(1);
                            return success.FileToken;
                        }
                    }
                    else
                    {
                        int size = (int)stream.Length;
                        int count = size / BlockSize;
                        // Same split as the sync form: 5 MiB (5,242,880 bytes) gives count 1 and
                        // totalCount 2.
                        int totalCount = size % BlockSize == 0 ? count : count + 1;

                        for (int i = 0; i < count; i++)
                        {
                            // Checked before every full block and returns null, so null means
                            // cancelled while failures throw.
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                return null;
                            }

                            var blockData = new byte[BlockSize];
                            stream.Read(blockData, 0, BlockSize);
                            var blockBuffer = new ByteBuffer(blockData);

                            var token = storageLeaf.ApplyToken();
                            // The next block is read only after this await completes and its reply
                            // has been checked.
                            if (StoreFileSuccess.Convert(await storageLeaf.SendAsync(token, new StoreFileRequest(blockBuffer, i, totalCount), 1000 * 10)) is StoreFileSuccess success)
                            {
                                progress?.Invoke((i + 1.0) / totalCount);
                                // Only the last full block of evenly divided data ends the loop
                                // with a token.
                                var stop = totalCount == count && i == count - 1;
                                size -= BlockSize;
                                if (stop)
                                {
                                    return success.FileToken;
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException("Store file error");
                            }
                        }

                        // Remainder block, for example 1,048,576 bytes for 5 MiB, sent as index 1
                        // of 2.
                        if (size > 0)
                        {
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                return null;
                            }

                            var blockData = new byte[size];
                            stream.Read(blockData, 0, size);
                            var blockBuffer = new ByteBuffer(blockData);

                            var token = storageLeaf.ApplyToken();
                            if (StoreFileSuccess.Convert(await storageLeaf.SendAsync(token, new StoreFileRequest(blockBuffer, totalCount - 1, totalCount), 1000 * 10)) is StoreFileSuccess success)
                            {
                                progress?.Invoke(1);
                                return success.FileToken;
                            }
                            else
                            {
                                throw new InvalidOperationException("Store file error");
                            }
                        }
                    }
                    // Only a failed single-request reply gets here.
                    throw new InvalidOperationException("Store file failed.");
                }
            }
            finally
            {
                storageLeaf.Close();
            }
        }

        /// <summary>
        /// Uploads a file from disk under the same block rules as the byte-array form. Each block
        /// is read from the file just before it is sent, rather than the whole file being loaded
        /// first.
        /// </summary>
        public static string UploadFile(ITcpCreator creator, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var storageLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, creator);

            try
            {
                // Cancellation is checked before the file is opened, so a cancelled upload never
                // opens it.
                if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                {
                    return null;
                }

                // FileShare.Read lets other readers open the file during the upload but refuses
                // writers, so the length read below does not change under the upload.
                using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (stream.Length <= BlockSize)
                    {
                        int fileSize = (int)stream.Length;
                        var blockData = new byte[fileSize];
                        stream.Read(blockData, 0, fileSize);
                        var blockBuffer = new ByteBuffer(blockData);

                        var token = storageLeaf.ApplyToken();
                        if (StoreFileSuccess.Convert(storageLeaf.Send(token, new StoreFileRequest(blockBuffer, 0, 1), 1000 * 10)) is StoreFileSuccess success)
                        {
                            progress?.Invoke(1);
                            // A small file returns after one round trip, with progress jumping
                            // straight to 1.
                            return success.FileToken;
                        }
                    }
                    else
                    {
                        int size = (int)stream.Length;
                        int count = size / BlockSize;
                        int totalCount = size % BlockSize == 0 ? count : count + 1;

                        for (int i = 0; i < count; i++)
                        {
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                return null;
                            }

                            var blockData = new byte[BlockSize];
                            // Blocks come in file order because each Read continues where the last
                            // one stopped.
                            stream.Read(blockData, 0, BlockSize);
                            var blockBuffer = new ByteBuffer(blockData);

                            var token = storageLeaf.ApplyToken();
                            if (StoreFileSuccess.Convert(storageLeaf.Send(token, new StoreFileRequest(blockBuffer, i, totalCount), 1000 * 10)) is StoreFileSuccess success)
                            {
                                progress?.Invoke((i + 1.0) / totalCount);
                                // Files whose size is an exact multiple of BlockSize return at
                                // this point, after their last full block.
                                var stop = totalCount == count && i == count - 1;
                                size -= BlockSize;
                                if (stop)
                                {
                                    return success.FileToken;
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException("Store file error");
                            }
                        }


                        // Bytes left after the full blocks. A 9 MiB file (9,437,184 bytes) leaves
                        // 1,048,576 here, sent as index 2 of 3.
                        if (size > 0)
                        {
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                return null;
                            }

                            var blockData = new byte[size];
                            stream.Read(blockData, 0, size);
                            var blockBuffer = new ByteBuffer(blockData);

                            var token = storageLeaf.ApplyToken();
                            // The final partial block has the last index, and its reply holds the
                            // token for the whole file.
                            if (StoreFileSuccess.Convert(storageLeaf.Send(token, new StoreFileRequest(blockBuffer, totalCount - 1, totalCount), 1000 * 10)) is StoreFileSuccess success)
                            {
                                progress?.Invoke(1);
                                return success.FileToken;
                            }
                            else
                            {
                                throw new InvalidOperationException("Store file error");
                            }
                        }
                    }
                    // Only the single-request branch can get here, after a reply that is not a
                    // StoreFileSuccess.
                    throw new InvalidOperationException("Store file failed.");
                }

            }
            finally
            {
                storageLeaf.Close();
            }
        }

        /// <summary>
        /// Async file upload. Cancellation is checked only before each block of the split path, so
        /// a file of BlockSize bytes or less is sent without any check.
        /// </summary>
        public static async Task<string> UploadFileAsync(ITcpCreator creator, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var storageLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, creator);
            try
            {
                // The file stays open until the last block's SendAsync has completed.
                using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (stream.Length <= BlockSize)
                    {
                        int fileSize = (int)stream.Length;
                        var blockData = new byte[fileSize];
                        stream.Read(blockData, 0, fileSize);
                        var blockBuffer = new ByteBuffer(blockData);

                        var token = storageLeaf.ApplyToken();
                        if (StoreFileSuccess.Convert(await storageLeaf.SendAsync(token, new StoreFileRequest(blockBuffer, 0, 1), 1000 * 10)) is StoreFileSuccess success)
                        {
                            progress?.Invoke(1);
                            return success.FileToken;
                        }
                    }
                    else
                    {
                        int size = (int)stream.Length;
                        int count = size / BlockSize;
                        // Same count and totalCount arithmetic as the other uploads.
                        int totalCount = size % BlockSize == 0 ? count : count + 1;

                        for (int i = 0; i < count; i++)
                        {
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                return null;
                            }

                            var blockData = new byte[BlockSize];
                            stream.Read(blockData, 0, BlockSize);
                            var blockBuffer = new ByteBuffer(blockData);

                            var token = storageLeaf.ApplyToken();
                            if (StoreFileSuccess.Convert(await storageLeaf.SendAsync(token, new StoreFileRequest(blockBuffer, i, totalCount), 1000 * 10)) is StoreFileSuccess success)
                            {
                                // Progress is reported only after a block's reply is confirmed,
                                // never before the first reply.
                                progress?.Invoke((i + 1.0) / totalCount);
                                var stop = totalCount == count && i == count - 1;
                                size -= BlockSize;
                                if (stop)
                                {
                                    return success.FileToken;
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException("Store file error");
                            }
                        }

                        if (size > 0)
                        {
                            if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                            {
                                return null;
                            }

                            var blockData = new byte[size];
                            stream.Read(blockData, 0, size);
                            var blockBuffer = new ByteBuffer(blockData);

                            var token = storageLeaf.ApplyToken();
                            // Final partial block, whose reply token is returned.
                            if (StoreFileSuccess.Convert(await storageLeaf.SendAsync(token, new StoreFileRequest(blockBuffer, totalCount - 1, totalCount), 1000 * 10)) is StoreFileSuccess success)
                            {
                                progress?.Invoke(1);
                                return success.FileToken;
                            }
                            else
                            {
                                throw new InvalidOperationException("Store file error");
                            }
                        }
                    }
                    throw new InvalidOperationException("Store file failed.");
                }
            }
            finally
            {
                storageLeaf.Close();
            }
        }

        #endregion

        #region GetFile

        /// <summary>
        /// Downloads the file for fileToken into memory and returns its bytes. One GetFileRequest
        /// is sent, and the callback runs for each result the leaf reports, writing each
        /// GetFileSuccess payload into the memory stream. Any other reply throws, carrying the
        /// server's error description when ErrorResult.From finds one.
        /// </summary>
        public static byte[] GetFile(ITcpCreator creator, string fileToken, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var storageLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, creator);
            try
            {
                using (var stream = new MemoryStream())
                {
                    // One token covers the whole request, and the results are handled in the
                    // callback instead of through a return value.
                    var token = storageLeaf.ApplyToken();
                    storageLeaf.Send(token, new GetFileRequest(fileToken), sendResult =>
                    {
                        // Unlike the uploads, cancellation here throws "Process canceled" from
                        // inside the callback instead of returning null.
                        if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                        {
                            throw new InvalidOperationException("Process canceled");
                        }

                        // Each successful part is passed to BufferSaver.Save with the stream, in
                        // the order the callback is called.
                        if (GetFileSuccess.Convert(sendResult.Result) is GetFileSuccess success)
                        {
                            BufferSaver.Save(success.FileData, stream);
                        }
                        else if (ResultMessage.Convert(sendResult.Result) is ResultMessage result)
                        {
                            // An error reply that yields an ErrorResult gives its Description as
                            // the exception message, and any other reply gets the generic "Get
                            // file failed." message.
                            var error = ErrorResult.From(result);
                            if (error != null)
                            {
                                throw new InvalidOperationException(error.Description);
                            }
                            else
                            {
                                throw new InvalidOperationException("Get file failed.");
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("Get file failed.");
                        }

                        // Progress comes from the result's Index and Count and is reported after
                        // the part is saved. For example, Index 1 of Count 4 reports 0.5.
                        progress?.Invoke((sendResult.Index + 1d) / sendResult.Count);
                    });
                    // Taken after Send returns, so the array holds every part the callback saved.
                    return stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Any exception caught here is thrown again, and the finally block still closes
                // the leaf.
                throw ex;
            }
            finally
            {
                storageLeaf.Close();
            }
        }

        /// <summary>
        /// Async form of the in-memory download. The callback makes the same checks and writes, and
        /// the bytes are taken once SendAsync completes.
        /// </summary>
        public static async Task<byte[]> GetFileAsync(ITcpCreator creator, string fileToken, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var storageLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, creator);
            try
            {
                using (var stream = new MemoryStream())
                {
                    var token = storageLeaf.ApplyToken();
                    // The stream must stay open for the whole await, because every callback writes
                    // into it.
                    await storageLeaf.SendAsync(token, new GetFileRequest(fileToken), sendResult =>
                    {
                        if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                        {
                            // Cancellation is noticed only when a result arrives, because the
                            // check runs inside the callback.
                            throw new InvalidOperationException("Process canceled");
                        }

                        if (GetFileSuccess.Convert(sendResult.Result) is GetFileSuccess success)
                        {
                            BufferSaver.Save(success.FileData, stream);
                        }
                        else if (ResultMessage.Convert(sendResult.Result) is ResultMessage result)
                        {
                            var error = ErrorResult.From(result);
                            if (error != null)
                            {
                                throw new InvalidOperationException(error.Description);
                            }
                            else
                            {
                                throw new InvalidOperationException("Get file failed.");
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("Get file failed.");
                        }

                        // For example, Index 2 of Count 3 gives 1.0 on the last part.
                        progress?.Invoke((sendResult.Index + 1d) / sendResult.Count);
                    });
                    return stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                storageLeaf.Close();
            }
        }

        /// <summary>
        /// Downloads into a file at filePath. File.Create makes a new file, or truncates an
        /// existing one, before any reply arrives, and nothing here deletes it afterwards. After an
        /// error or cancellation, the file may hold only the parts received so far.
        /// </summary>
        public static void GetFile(ITcpCreator creator, string fileToken, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var storageLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, creator);
            try
            {
                using (var stream = File.Create(filePath))
                {
                    var token = storageLeaf.ApplyToken();
                    // Unlike the in-memory overload, this one returns nothing, and the result is
                    // the file left on disk.
                    storageLeaf.Send(token, new GetFileRequest(fileToken), sendResult =>
                    {
                        if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                        {
                            throw new InvalidOperationException("Process canceled");
                        }

                        if (GetFileSuccess.Convert(sendResult.Result) is GetFileSuccess success)
                        {
                            // Parts go straight to the file stream in callback order instead of
                            // through memory.
                            BufferSaver.Save(success.FileData, stream);
                        }
                        else if (ResultMessage.Convert(sendResult.Result) is ResultMessage result)
                        {
                            var error = ErrorResult.From(result);
                            if (error != null)
                            {
                                throw new InvalidOperationException(error.Description);
                            }
                            else
                            {
                                throw new InvalidOperationException("Get file failed.");
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("Get file failed.");
                        }

                        progress?.Invoke((sendResult.Index + 1d) / sendResult.Count);
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                storageLeaf.Close();
            }
        }

        /// <summary>
        /// Async form of the file download. The using block keeps the file open until SendAsync
        /// completes, so every callback writes to an open stream.
        /// </summary>
        public static async Task GetFileAsync(ITcpCreator creator, string fileToken, string filePath, Action<double> progress = null, CancellationTokenSource cancelTokenSource = null)
        {
            var storageLeaf = new ClientLeaf(new LeafIdContext(), LeafMode.Single, creator);
            try
            {
                using (var stream = File.Create(filePath))
                {
                    var token = storageLeaf.ApplyToken();
                    await storageLeaf.SendAsync(token, new GetFileRequest(fileToken), sendResult =>
                    {
                        if (cancelTokenSource != null && cancelTokenSource.IsCancellationRequested)
                        {
                            // This throws instead of returning, so callers see cancellation as an
                            // InvalidOperationException.
                            throw new InvalidOperationException("Process canceled");
                        }

                        if (GetFileSuccess.Convert(sendResult.Result) is GetFileSuccess success)
                        {
                            BufferSaver.Save(success.FileData, stream);
                        }
                        else if (ResultMessage.Convert(sendResult.Result) is ResultMessage result)
                        {
                            var error = ErrorResult.From(result);
                            if (error != null)
                            {
                                // The server's description becomes the exception message, and the
                                // file keeps any parts written before this reply.
                                throw new InvalidOperationException(error.Description);
                            }
                            else
                            {
                                throw new InvalidOperationException("Get file failed.");
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("Get file failed.");
                        }

                        progress?.Invoke((sendResult.Index + 1d) / sendResult.Count);
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This runs after the using block has already closed the file, so the leaf is
                // closed last.
                storageLeaf.Close();
            }
        }

        #endregion


    }
}
