/*
 * Declares the lung AI features and a named function with overall enable and running flags,
 * per-feature running switches and a list of auto measure geometries.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.Functions
{
    public enum LungAIFeatureEnum
    {
        AutoPneumothorax = 0,
        AutoPleuralLine = 1,
        AutoALine = 2,
        AutoBLine = 3
    }

    public interface ILungAIFunction : IFunction, INamedObject<string>
    {
        bool IsEnabled { get; }
        bool IsRunning { get; set; }

        void SetFeatureRunning(LungAIFeatureEnum feature, bool running);
        bool GetFeatureRunning(LungAIFeatureEnum feature);


        System.Collections.Generic.IList<IAdornerGeometry> GetAutoMeasure();
    }
}
