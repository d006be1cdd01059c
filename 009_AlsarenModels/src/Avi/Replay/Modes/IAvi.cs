/*
 * Lets a replayed moving image expose its display region and announce when that region changes.
 */
using Alsaren.DataTypes;
using System;

namespace Alsaren.Models.Avi.Replay.Modes
{
    public interface IAvi
    {
        event EventHandler RegionChanged;
        /// <summary>
        /// 动态图的范围
        /// </summary>
        DRect Region { get; set; }
    }
}
