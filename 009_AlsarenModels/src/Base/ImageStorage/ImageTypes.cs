/*
 * Keeps the list of known image types and a static current type that scoped setters switch for a
 * while. The static constructor registers the VRD type and makes it both the default and the
 * current type. CreateCurrentImageTypeSetter returns a disposable setter, and a shared counter
 * tracks how many are open. Only the outermost setter looks up the type by id and sets its replay
 * file; nested ones just count. Disposing the last open setter clears the replay file and restores
 * the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Models.Base.ImageStorage
{
    public class ImageTypes
    {
        public class CurrentImageTypeSetter : IDisposable
        {
            public CurrentImageTypeSetter(string imageTypeId, string replayFile)
            {
                // Only the first, outermost setter changes the type; an inner setter with another
                // id has no effect until every setter is disposed.
                if (_setterLevel == 0)
                {
                    CurrentType = ImageTypes.GetType(imageTypeId);
                    if (CurrentType != null)
                        CurrentType.ReplayFile = replayFile;
                }
                // Counted even when the lookup ran or not, so each constructor must be matched by
                // exactly one Dispose.
                _setterLevel++;
            }

            public void Dispose()
            {
                _setterLevel--;
                // With two setters open, the first Dispose lowers the counter to 1 and returns;
                // only the Dispose that brings it to 0 resets the type.
                if (_setterLevel > 0) return;
                CurrentType.ReplayFile = null;
                CurrentType = DefaultImageType;
            }
        }

        private static readonly IList<IImageType> Types = new List<IImageType>();
        private static readonly IImageType DefaultImageType;
        private static int _setterLevel = 0;

        public static IImageType CurrentType { get; private set; }

        static ImageTypes()
        {
            // write extensions that can be registered
            AddType(VrdImageType.Instance);

            DefaultImageType = VrdImageType.Instance;
            CurrentType = DefaultImageType;
        }

        /// <summary>
        /// CurrentImageTypeを扱うDisposableオブジェクト生成メソッド
        /// </summary>
        public static IDisposable CreateCurrentImageTypeSetter(string imageTypeId, string replayFile = null)
        {
            return new CurrentImageTypeSetter(imageTypeId, replayFile);
        }

        public static void AddType(IImageType imageType)
        {
            // A second type with an Id already in the list is ignored, so the first registered
            // instance for that Id is kept.
            if (Types.Any(x => x.Id == imageType.Id)) return;

            Types.Add(imageType);
        }

        /// <summary>
        /// Get specified image type
        /// </summary>
        public static IImageType GetType(string id)
        {
            IImageType type = null;
            if (string.IsNullOrEmpty(id))
            {
                // An empty or null id means the VRD type, found by its class rather than by Id.
                type = Types.FirstOrDefault(x => x is VrdImageType);
            }
            else
            {
                type = Types.FirstOrDefault(x => x.Id == id);
            }

            // GetType never returns null: an id with no registered match, or a missing VRD entry,
            // gives the shared UnknownImageType instance.
            return type ?? UnknownImageType.Instance;
        }
    }
}
