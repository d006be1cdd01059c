using System.Collections.Generic;
using Alsaren.DataTypes;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    /// <summary>
    /// ComputeVFetusMeasure returns one measure package for each tool command result.
    /// </summary>
    public interface IVFetusFunction : IFunction, INamedObject<string>
    {
        bool IsOpen { get; }
        //array element is vfetus measure package, corresponding tool command returns
        IList<VFetusMeasureInfo> ComputeVFetusMeasure();

        /// <summary>
        /// Closes the function if it is open, and does nothing more otherwise.
        /// </summary>
        void EnsureClose();
    }
}
