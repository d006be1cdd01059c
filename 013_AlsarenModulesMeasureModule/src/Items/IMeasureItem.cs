// Written for the build: declared nowhere in the sources; only the members its callers use.
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.Calculators;

namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// Only getters and one event are declared, so code holding just this interface can read an
    /// item's state, calculator, meta and texts and subscribe to DescriptionPostfixChanged, but
    /// cannot change any of them through it.
    /// </summary>
    public interface IMeasureItem : INamedObject<string>
    {
        event EventHandler DescriptionPostfixChanged;

        BaseState State { get; }

        ITopItem Root { get; }

        IMeasureItem Parent { get; }

        IMeasuredFeature Feature { get; }

        ICalculator Calculator { get; }

        ItemMeta Meta { get; }

        BaseType BaseType { get; }

        string Description { get; }

        string BriefAnnotation { get; }

        string DescriptionPostfix { get; }
    }
}
