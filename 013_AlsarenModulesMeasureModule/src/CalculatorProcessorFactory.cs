/*
 * Builds calculator processors by looking up a factory delegate under the meta's Name. The static
 * constructor fills the table once, before first use, with built-in creators; the EFW creator is
 * added only when the "SupportEFW" value from ResourceManager is true. RegisterProcessor lets
 * callers add, replace or remove creators at runtime, and CreateProcessor builds a processor or
 * returns null for unknown names.
 */
using System;
using System.Collections.Generic;
using CalcProcessors = Alsaren.Modules.MeasureModule.Calculators;
using CalcMetas = Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.MeasureModule
{
    static class CalculatorProcessorFactory
    {
        /// <summary>
        /// Uses the default string comparer, so names are matched case-sensitively.
        /// </summary>
        static readonly Dictionary<string, Func<CalcMetas::CalculatorProcessorMeta, CalcProcessors::ICalculator, CalcProcessors::ICalculatorProcessor>> _processorCreator;

        static CalculatorProcessorFactory()
        {
            _processorCreator = new Dictionary<string, Func<CalcMetas::CalculatorProcessorMeta, CalcProcessors::ICalculator, CalcProcessors::ICalculatorProcessor>>();

            RegisterCreators();
        }

        private static void RegisterCreators()
        {
            _processorCreator.Add("GAEDD", CalcProcessors.GAEDDProcessorByGATable.CreateProcessor);


            if (Alsaren.Infrastructure.ResourceManager.GetValue<bool>("Product-GeneralSpecification", "SupportEFW", true))
            {
                _processorCreator.Add("EFWProcessor", (meta, calculator) => new CalcProcessors.EFWProcessor(meta, calculator));
            }

        
            _processorCreator.Add("ValueReferenceProcessor", (meta, calculator) => new CalcProcessors.ValueReferenceProcessor(meta, calculator));
        }

        public static void RegisterProcessor(string name, Func<CalcMetas::CalculatorProcessorMeta, CalcProcessors::ICalculator, CalcProcessors::ICalculatorProcessor> processorCreator)
        {
            // A null or empty name is ignored silently, with no exception.
            if (!string.IsNullOrEmpty(name))
            {
                if (null != processorCreator)
                {
                    // The indexer overwrites an existing entry, so a built-in name such as "GAEDD"
                    // can be replaced here, where Add would throw.
                    _processorCreator[name] = processorCreator;
                }
                else
                {
                    // Passing a null creator unregisters the name, and removing an absent name
                    // does nothing.
                    _processorCreator.Remove(name);
                }
            }
        }

        public static CalcProcessors::ICalculatorProcessor CreateProcessor(CalcMetas::CalculatorProcessorMeta processorMeta, CalcProcessors::ICalculator calculator)
        {
            if (null == processorMeta || null == calculator)
            {
                throw new ArgumentException();
            }

            Func<CalcMetas::CalculatorProcessorMeta, CalcProcessors::ICalculator, CalcProcessors::ICalculatorProcessor> processorCreator;
            // A null Name makes TryGetValue throw ArgumentNullException.
            if (_processorCreator.TryGetValue(processorMeta.Name, out processorCreator) && null != processorCreator)
            {
                return processorCreator(processorMeta, calculator);
            }
            else
            {
                // Callers must handle null for unregistered names, for example "EFWProcessor" when
                // SupportEFW is off.
                return null;
            }
        }
       
    }
}
