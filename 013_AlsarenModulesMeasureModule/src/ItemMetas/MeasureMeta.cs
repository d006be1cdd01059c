/*
 * Defines the calculator part of an item definition and the named pieces it is made of: outputs,
 * post-processors and formulas, each with its own list of measurement parameters. A calculator's
 * dirty state comes only from its own parameters and its outputs. Every Clone rebuilds the lists
 * and clones each parameter. The one exception is OutputItemMeta.Clone with useSaveoutputItemMeta
 * set, which puts the original Unit parameter object into the copy.
 */
namespace Alsaren.Modules.MeasureModule.ItemMetas
{
    using System.Linq;

    using Alsaren.Infrastructure.Collections;

    public class CalculatorMeta
    {

        public NamedList<MeasureParam> Args 
        { 
            get; 
            private set; 
        }


        public NamedList<OutputItemMeta> AvailableOutputs
        {
            get;
            private set;
        }

        public NamedList<CalculatorProcessorMeta> AvailableProcessors
        { 
            get;
            private set;    
        }

        public NamedList<FormularMeta> AvailableFormulars
        {
            get;
            private set;
        }

        /// <summary>
        /// 计算器是否Dirty
        /// </summary>
        public bool Dirty
        {
            get
            {
                // Processors and formulas are not consulted, so changes to their parameters never
                // mark the calculator dirty.
                return this.Args.Any(x => x.Dirty) || this.AvailableOutputs.Any(x => x.Dirty);
            }
        }
        /// <summary>
        /// 计算器值是否Dirty
        /// </summary>
        public bool IsValueDirty { get { return this.Args.Any(x => x.IsValueDirty) || this.AvailableOutputs.Any(x => x.IsValueDirty); } }


        public CalculatorMeta()
        {
            this.Args = new NamedList<MeasureParam>(null, 4);
            this.AvailableOutputs = new NamedList<OutputItemMeta>(null, 4);
            this.AvailableProcessors = new NamedList<CalculatorProcessorMeta>(null, 4);
            this.AvailableFormulars = new NamedList<FormularMeta>(null, 4);
        }

        /// <summary>
        /// Only outputs receive the flag; processors and formulas always get a fresh clone of every
        /// parameter.
        /// </summary>
        internal CalculatorMeta Clone(bool useSaveoutputItemMeta = false)
        {
            var meta = new CalculatorMeta();
            foreach (var arg in this.Args)
            {
                meta.Args.Add(arg.Clone());
            }

            foreach (var output in this.AvailableOutputs)
            {
                meta.AvailableOutputs.Add(output.Clone(useSaveoutputItemMeta));
            }


            foreach (var processor in this.AvailableProcessors)
            {
                meta.AvailableProcessors.Add(processor.Clone());
            }

            foreach (var formular in this.AvailableFormulars)
            {
                meta.AvailableFormulars.Add(formular.Clone());
            }

            return meta;
        }
    }

    public class FormularMeta : INamedObject<string>
    {
        public string Name { get; private set; }

        public NamedList<MeasureParam> Args { get; private set; }


        /// <summary>
        /// Starts with an empty parameter list that callers fill after construction.
        /// </summary>
        public FormularMeta(string name)
        {
            this.Name = name;
            this.Args = new NamedList<MeasureParam>(null, 4);
        }

        internal FormularMeta Clone()
        {
            var formularMeta = new FormularMeta(this.Name);
            foreach (var arg in this.Args)
            {
                formularMeta.Args.Add(arg.Clone());
            }

            return formularMeta;
        }
    }

    public class OutputItemMeta : INamedObject<string>
    {
        public string Name { get; private set; }

        public NamedList<MeasureParam> Args { get; private set; }


        /// <summary>
        /// An output is dirty as soon as any of its parameters is dirty, either by user-defined
        /// priority or by a value that differs from its default.
        /// </summary>
        public bool Dirty { get { return this.Args.Any(x => x.Dirty); } }
        public bool IsValueDirty { get { return this.Args.Any(x => x.IsValueDirty); } }

        public OutputItemMeta(string name)
        {
            Name = name;
            Args = new NamedList<MeasureParam>(null, 4);
        }

        internal OutputItemMeta Clone(bool useSaveoutputItemMeta = false)
        {
            var meta = new OutputItemMeta(this.Name);
            foreach (var arg in this.Args)
            {
                // With the flag set, the Unit parameter is the same object in the source and the
                // copy, so a later UpdateValue on either is seen by both. Every other parameter is
                // cloned.
                if (useSaveoutputItemMeta && arg.Name == MeasureParam.UnitKey)
                {
                    meta.Args.Add(arg);
                }
                else
                {
                    meta.Args.Add(arg.Clone());
                }
            }

            return meta;
        }
    }

    public class CalculatorProcessorMeta : INamedObject<string>
    {
        public string Name { get; private set; }

        public NamedList<MeasureParam> Args { get; private set; }


        public CalculatorProcessorMeta(string name)
        {
            this.Name = name;
            this.Args = new NamedList<MeasureParam>(null, 4);
        }

        public CalculatorProcessorMeta Clone()
        {
            // Copies the name and clones each parameter, so edits to the copy's parameters leave
            // this processor unchanged.
            var meta = new CalculatorProcessorMeta(this.Name);
            foreach (var arg in this.Args)
            {
                meta.Args.Add(arg.Clone());
            }

            return meta;
        }
    }
}
