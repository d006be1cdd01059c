/*
 * Holds one frame of image data with its index, size and overlay visuals, and serialises all of it
 * into a single record that AlsarenImageData stores as one entry per image. AlsarenImageUpdater
 * holds an image only through IImageDataContainer, so it can replace the image bytes while the
 * public ImageData setter stays private. FromBytes reads the record in the same field order that
 * ToBytes writes it.
 */
using System.Collections.Generic;
using System.IO;
using Alsaren.vCloud.Common.Vid2.Visuals;

namespace Alsaren.vCloud.Common.Vid2
{
    /// <summary>
    /// Wraps an existing AlsarenImage and swaps its pixel bytes through the interface setter;
    /// Width, Height, Index and Visuals are left unchanged.
    /// </summary>
    public class AlsarenImageUpdater
    {
        private readonly IImageDataContainer _imageDataContainer;

        public AlsarenImageUpdater(AlsarenImage image)
        {
            this._imageDataContainer = image;
        }

        public void Update(byte[] imageData)
        {
            this._imageDataContainer.ImageData = imageData;
        }
    }

    public class AlsarenImage : IImageDataContainer
    {
        public int Index { get; }

        public int Width { get; }

        public int Height { get; }

        public byte[] ImageData { get; private set; }

        /// <summary>
        /// Explicit implementation: the setter is reachable only through an IImageDataContainer
        /// reference, which is how AlsarenImageUpdater writes to a property whose class setter is
        /// private.
        /// </summary>
        byte[] IImageDataContainer.ImageData
        {
            get => this.ImageData;
            set => this.ImageData = value;
        }
 
        public IList<AlsarenVisual> Visuals { get; }

        /// <summary>
        /// Visuals always starts as an empty list; callers and FromBytes fill it after
        /// construction.
        /// </summary>
        internal AlsarenImage(int index, int width, int height, byte[] imageData)
        {
            this.Visuals = new List<AlsarenVisual>();
            this.Index = index;
            this.Width = width;
            this.Height = height;
            this.ImageData = imageData;
        }

        /// <summary>
        /// Record layout: Index as a 4-byte int, a one-byte visual count, each visual as a
        /// length-prefixed block, Width and Height as 2-byte shorts, then ImageData with its own
        /// length prefix.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] result;
            using (var ms = new MemoryStream())
            {
                var writer = new AlsarenStreamWriter(ms);
                writer.WriteInt(this.Index);
                // The count takes a single byte, so the reader loops at most 255 times; each
                // visual's bytes follow with their own length prefix.
                writer.WriteByte((byte)this.Visuals.Count);
                foreach (var alsarenVisual in this.Visuals)
                {
                    writer.WriteBytes(alsarenVisual.ToBytes());
                }

                // Width and Height are stored as 16-bit values, so only sizes up to 32767 read
                // back unchanged.
                writer.WriteShort((short)this.Width);
                writer.WriteShort((short)this.Height);
                writer.WriteBytes(this.ImageData);

                result = ms.ToArray();
            }

            return result;
        }

        /// <summary>
        /// The visuals come before width, height and data on the wire, but the constructor needs
        /// those later values, so the visuals are parsed first into a temporary list and copied
        /// into the new image afterwards.
        /// </summary>
        public static AlsarenImage FromBytes(byte[] bytes)
        {
            AlsarenImage result;
            using (var ms = new MemoryStream(bytes))
            {
                ms.Position = 0;
                var reader = new AlsarenStreamReader(ms);
                var index = reader.ReadInt();
                var visualsCount = reader.ReadByte();
                var visals = new List<AlsarenVisual>();
                for (var i = 0; i < visualsCount; i++)
                {
                    var visual = AlsarenVisual.FromBytes(reader.ReadBytes());
                    visals.Add(visual);
                }
                var width = reader.ReadShort();
                var height = reader.ReadShort();
                var imageData = reader.ReadBytes();
                result = new AlsarenImage(index, width, height, imageData);
                foreach (var alsarenVisual in visals)
                {
                    result.Visuals.Add(alsarenVisual);
                }
            }

            return result;
        }
    }
}
