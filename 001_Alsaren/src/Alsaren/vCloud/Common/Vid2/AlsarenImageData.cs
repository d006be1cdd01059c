/*
 * Reads and writes a container file that holds a probe description, format settings, extended data
 * and a sequence of serialised images, all found through an index of byte offsets. In Create mode,
 * AddImage appends image records to a ".tmp" side file and records their offsets; Close then
 * writes the header, probe, format, extended data and a shifted offset index to the real path,
 * copies the temp data after them and deletes the temp file. In Open mode the constructor parses
 * that header and index, and GetImage seeks to a stored offset and reads one record. A single lock
 * guards the shared stream position, which both AddImage and GetImage move.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Alsaren.vCloud.Common.Vid2
{
    public class AlsarenImageData: IDisposable      
    {
        private readonly OperationMode _operationMode;
        private readonly Stream _stream;
        private readonly AlsarenStreamReader _reader;
        private readonly AlsarenStreamWriter _writer;
        private readonly string _filePath;
        /// <summary>
        /// Image record offsets: in Create mode they are relative to the start of the temp file
        /// until Close shifts them; in Open mode they are absolute positions in the real file.
        /// </summary>
        private readonly List<long> _imagePositionList;

        private bool _disposed;
        private bool _closed;

        /// <summary>
        /// Written as the first length-prefixed string of every file and compared on open to reject
        /// other files.
        /// </summary>
        private const string Header = "ALSAREN IMAGE DATA";

        public int Version { get; }

        public int ImageCount { get; private set; }

        public AlsarenProbe Probe { get; private set; }

        public VidImageFormat ImageFormat { get; }

        public byte[] ExtendedData { get; set; }

        /// <summary>
        /// Create mode writes nothing to filePath until Close; Open mode reads and checks the whole
        /// header right away, so a bad file fails here rather than in GetImage.
        /// </summary>
        public AlsarenImageData(string filePath, OperationMode mode = OperationMode.Open)
        {
            this.ImageFormat = VidImageFormat.Jpeg;
            this._filePath = filePath;
            this._operationMode = mode;
            this.ExtendedData = new byte[0];
            if (mode == OperationMode.Create)
            {
                // Images go to a side file first because the header, whose size depends on the
                // probe, extended data and image count, must come before them in the final file.
                var path = this._filePath + ".tmp";
                this._stream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                this._writer = new AlsarenStreamWriter(this._stream);
                // New files are always written as version 3 in JPEG format; only Open mode reads
                // these values from the file.
                this.Version = 3;
                this.Probe = null;
                this._imagePositionList = new List<long>();
                this.ImageCount = 0;
            }
            else
            {
                this._stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                this._reader = new AlsarenStreamReader(this._stream);
                // On a header mismatch the stream is disposed before throwing, so the file handle
                // is not left open by a constructor that never returns an instance.
                var str = this._reader.ReadString();
                if (str != Header)
                {
                    this._stream.Dispose();
                    throw new InvalidDataException("File is not a VID file.");
                }
                this.Version = this._reader.ReadInt();

                var probeData = this._reader.ReadBytes();
                this.Probe = AlsarenProbe.FromBytes(probeData);
                this.ImageFormat = (VidImageFormat)this._reader.ReadInt();
                this.ExtendedData = this._reader.ReadBytes();
                // The offset index is the last header field, and its length gives ImageCount.
                this._imagePositionList = new List<long>(this._reader.ReadLongs());
                this.ImageCount = this._imagePositionList.Count;
            }
        }

        public void AddProbe(AlsarenProbe probe)
        {
            this.Probe = probe;
        }

        /// <summary>
        /// Shared by AddImage, GetImage and Close because all three move or depend on the one
        /// stream position.
        /// </summary>
        private readonly object _addGetLocker = new object();

        public void AddImage(AlsarenImage image)
        {
            if (this._closed)
            {
                throw new InvalidOperationException("ImageData closed.");
            }

            if (this._operationMode != OperationMode.Create)
            {
                throw new InvalidOperationException("Can not add image under open mode.");
            }

            lock (this._addGetLocker)
            {
                // The position is taken before the write, so it points at the record's 4-byte
                // length prefix, which is what GetImage's ReadBytes expects to start on.
                var pos = this._stream.Position;
                this._writer.WriteBytes(image.ToBytes());

                this._imagePositionList.Add(pos);
                this.ImageCount++;
            }
        }

        /// <summary>
        /// Get image by index
        /// </summary>
        public AlsarenImage GetImage(int index)
        {
            if (this._closed)
            {
                throw new InvalidOperationException("ImageData closed.");
            }

            if (this._operationMode != OperationMode.Open)
            {
                throw new InvalidOperationException("Can not open image under create mode.");
            }

            // Rejects indexes outside 0..ImageCount-1 before the list lookup, so callers get this
            // message rather than the list's own exception.
            if (index >= this.ImageCount || index < 0)
            {
                throw new IndexOutOfRangeException("Can not find image Data");
            }

            lock (this._addGetLocker)
            {
                this._stream.Position = this._imagePositionList[index];
                var data = this._reader.ReadBytes();
                return AlsarenImage.FromBytes(data);
            }
        }

        /// <summary>
        /// Runs once: a second call, or Dispose after Close, does nothing because _closed is set at
        /// the end.
        /// </summary>
        public void Close()
        {
            if (!this._closed)
            {
                lock (this._addGetLocker)
                {
                    if (this._operationMode == OperationMode.Create)
                    {
                        using (var outFileStream = File.Create(this._filePath))
                        {
                            var writer = new AlsarenStreamWriter(outFileStream);
                            writer.WriteString(Header);
                            writer.WriteInt(this.Version);
                            // Probe must have been set with AddProbe before Close in Create mode,
                            // because its bytes are written into the header here.
                            writer.WriteBytes(this.Probe.ToBytes());
                            writer.WriteInt((int)this.ImageFormat);
                            writer.WriteBytes(this.ExtendedData);

                            // The index is written as a 4-byte length prefix plus 8 bytes per
                            // offset, and the temp data starts right after it. Example: if the
                            // header so far is 100 bytes and there are 2 images, indexLength =
                            // 2*8+4 = 20 and offset = 120, so an image at temp position 0 becomes
                            // 120, where the copy below begins.
                            var indexLength = this._imagePositionList.Count * 8 + 4;
                            var offset = outFileStream.Length + indexLength;
                            for (var index = 0; index < this._imagePositionList.Count; index++)
                            {
                                this._imagePositionList[index] = this._imagePositionList[index] + offset;
                            }
                            writer.WriteLongs(this._imagePositionList.ToArray());

                            // Rewinds the temp stream so the whole image area is copied after the
                            // index, in the same order the offsets assume.
                            this._stream.Position = 0;
                            this._stream.CopyTo(outFileStream);
                        }
                    }

                    // The temp stream is disposed before the delete, because the file cannot be
                    // deleted while this stream still holds it open.
                    this._stream.Dispose();
                    if (this._operationMode == OperationMode.Create)
                    {
                        File.Delete(this._filePath + ".tmp");
                    }
                }

                this._closed = true;
            }
        }

        /// <summary>
        /// Delegates to Close whether or not disposing is true; _disposed keeps later calls from
        /// closing again.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                this.Close();
            }
            this._disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
