/*
 * Keeps a list of point polylines behind a read-only view. The constructor and Update fill it, and
 * Update and Reset clear it first. The same list instance is kept throughout, so a reference taken
 * from ImtLines stays current.
 */
using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public class AutoImtGeometry : IAutoImtGeometry
    {
        // 大量的线条信息
        private readonly NotificationList<IReadableList<DPoint>> _imtLines = new NotificationList<IReadableList<DPoint>>();

        public IReadableList<IReadableList<DPoint>> ImtLines
        {
            get
            {
                return _imtLines;
            }
        }

        public AutoImtGeometry()
        {
        }

        public AutoImtGeometry(IReadableList<IReadableList<DPoint>> imtLines)
            : this()
        {
            _imtLines.AddRange(imtLines);
        }

        public void Update(IReadableList<IReadableList<DPoint>> imtLines)
        {
            Reset();
            _imtLines.AddRange(imtLines);
        }

        public void Reset()
        {
            _imtLines.Clear();
        }
    }
}
