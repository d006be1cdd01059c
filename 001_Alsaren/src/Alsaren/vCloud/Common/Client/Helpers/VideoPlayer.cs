using System.Collections.Generic;
using System.IO;
using AlsarenStreamReader = Alsaren.vCloud.Common.Vid2.AlsarenStreamReader;

namespace Alsaren.vCloud.Common.Client.Helpers
{
    /// <summary>
    /// Plays a consultation's .fvid recording: header string, frame rate, width, height, image
    /// count, then one stored picture per frame (the layout VideoExportHelper reads).
    /// </summary>
    public class VideoPlayer : FrameVideoPlayer
    {
        private const string Header = @"FLYINSONO Video";
        private readonly FileStream _stream;
        private readonly AlsarenStreamReader _reader;
        private readonly List<long> _positions = new List<long>();
        private readonly int _frameRate;

        public VideoPlayer(string path)
        {
            _stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _reader = new AlsarenStreamReader(_stream);
            if (_reader.ReadString() != Header)
            {
                _stream.Dispose();
                throw new InvalidDataException($"{path} is no video recording.");
            }
            _frameRate = _reader.ReadInt();
            _reader.ReadInt();
            _reader.ReadInt();
            var count = _reader.ReadInt();
            for (var i = 0; i < count && _stream.Position < _stream.Length; i++)
            {
                _positions.Add(_stream.Position);
                _stream.Position += _reader.ReadInt();
            }
        }

        public override int ImageCount => _positions.Count;

        protected override double FrameRate => _frameRate;

        protected override byte[] ReadImage(int index)
        {
            lock (_stream)
            {
                _stream.Position = _positions[index];
                return _reader.ReadBytes();
            }
        }

        public override void Dispose()
        {
            _stream.Dispose();
            base.Dispose();
        }
    }
}
