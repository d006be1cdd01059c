/*
 * Describes report documents as a clipboard image type: one shared instance with id "REPORT",
 * extension ".xps", no cine storage and at most a quad display layout. It never claims a visual.
 * Replay of a report clip is forwarded to whichever replayer was registered last.
 */
using System;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Models.Base.Visuals;
using Alsaren.Modules.ClipboardModule;
using Alsaren.Modules.ClipboardModule.Models;

namespace Alsaren.Modules.ExamInfoModule
{
    public class ReportDocumentImageType : IImageType, ISelfReplayImageType
    {
        private static IImageType _instance = new ReportDocumentImageType();

        private Action<ClipImageSource> _relayer = null;
        
        public MultiDisplayFormatEnum AllowedMaxDisplayFormat
        {
            get; private set;
        }

        public bool AllowStoreCine
        {
            get; private set;
        }

        public string FileExtension
        {
            get; private set;
        }

        public string Id
        {
            get; private set;
        }

        public static IImageType Instance
        {
            get
            {
                // The static field is initialized when the type loads, so the lazy branch only
                // runs if it has become null.
                return (_instance == null) ? (_instance = new ReportDocumentImageType()) : _instance;
            }
        }

        public string ReplayFile
        {
            get;set;
        }

        private ReportDocumentImageType()
        {
            AllowStoreCine = false;
            AllowedMaxDisplayFormat = MultiDisplayFormatEnum.Quad;
            FileExtension = ".xps";
            Id = "REPORT";
        }

        public bool MatchVisual(IVisual visual)
        {
            return false;
        }

        public void Replay(ClipImageSource clipImage)
        {
            // Clips of another type, or calls made before any replayer is registered, are ignored
            // without error.
            if (_relayer != null && clipImage != null && String.Equals(clipImage.ImageType, this.Id))
            {
                _relayer(clipImage);
            }
        }

        /// <summary>
        /// Stores a single callback and replaces any earlier one; passing null turns replay off.
        /// </summary>
        public void RegisterReplayer(Action<ClipImageSource> replayer)
        {
            _relayer = replayer;
        }
    }
}
