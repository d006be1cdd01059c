using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base;
using Alsaren.Modules.MeasureModule.ItemMetas;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Infrastructure;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Calculators;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// Represents a top MeasureItem which associated a BasicMeasureItem or invisible
    /// </summary>
    class TopItem : ITopItem
    {
        #region Fields

        /// <summary>
        /// Changes only through the SelectedItem setter, so every real change raises
        /// SelectedItemChanged.
        /// </summary>
        IMeasureItem _selectedItem;
        /// <summary>
        /// Created once in the constructor from the meta and never replaced, so members that read
        /// it directly assume it is not null.
        /// </summary>
        readonly MeasureItem _associatedItem;
        private string _descriptionPostfix;

        #endregion

        #region Events

        /// <summary>
        /// Reports false when no associated item exists, instead of throwing.
        /// </summary>
        public bool SupportRetain
        {
            get { return this.AssociatedItem != null && this.AssociatedItem.SupportRetain; }
        }

        /// <summary>
        /// Occurs when SelectedItem property has changed
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Occurs when the state changes
        /// </summary>
        public event EventHandler<StateArgs> StateChanged;

        /// <summary>
        /// Occurs when DescriptionPostfix changed
        /// </summary>
        public event EventHandler DescriptionPostfixChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Get currently selected item at the moment
        /// </summary>
        public IMeasureItem SelectedItem
        {
            get { return _selectedItem; }
            internal set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;

                    OnSelectedItemChanged();
                }
            }
        }

        /// <summary>
        /// Get the list of selected BasicMeasuteItem instance sorted by selected order
        /// </summary>
        public IList<IMeasureItem> SortedSelectedItems { get; private set; }

        /// <summary>
        /// Gets the associated instance
        /// </summary>
        IMeasureItem ITopItem.AssociatedItem { get { return _associatedItem; } }
        internal MeasureItem AssociatedItem { get { return _associatedItem; } }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string Name { get { return this.Meta.Name; } }

        /// <summary>
        /// Get the description value
        /// </summary>
        public string Description
        {
            // An empty or missing description falls back to Name. Unlike MeasureItem, a top item
            // never adds a prefix.
            get
            {
                string description = string.Empty;
                var item = this.Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
                if (item != null)
                {
                    description = item.Value;
                }

                return string.IsNullOrEmpty(description) ? this.Name : description;
            }
        }

        /// <summary>
        /// Get the brief annotation
        /// </summary>
        public string BriefAnnotation
        {
            // Uses the description key rather than a brief annotation key, so it always returns
            // the same text as Description.
            get
            {
                string description = string.Empty;
                var item = this.Meta.Args.TryGetItem(MeasureParam.DescriptionKey);
                if (item != null)
                {
                    description = item.Value;
                }

                return string.IsNullOrEmpty(description) ? this.Name : description;
            }
        }

        /// <summary>
        /// Get the postfix of full description
        /// </summary>
        public string DescriptionPostfix
        {
            get { return _descriptionPostfix; }
            // Raises DescriptionPostfixChanged only when the value actually changes. MeasureItem
            // sets this when its own postfix changes and it has no parent.
            internal set
            {
                if (_descriptionPostfix != value)
                {
                    _descriptionPostfix = value;

                    OnFullDescriptionChanged();
                }
            }
        }

        /// <summary>
        /// Gets the base type of specified item meta
        /// </summary>
        public BaseType BaseType
        {
            get { return this.Meta.BaseType; }
        }

        /// <summary>
        /// Gets the uri path
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Gets the state
        /// </summary>
        BaseState IMeasureItem.State { get { return this.AssociatedItem.State; } }

        /// <summary>
        /// Get the Priority of item
        /// </summary>
        public DefinitionPriorityEnum Priority { get { return this.Meta.Priority; } }

        /// <summary>
        /// Get the associated feature
        /// </summary>
        IMeasuredFeature IMeasureItem.Feature { get { return this.AssociatedItem.Feature; } }

        /// <summary>
        /// Get the prefix of item
        /// </summary> 
        internal string Prefix
        {
            get
            {
                var prefix = this.Meta.Args.TryGetItem(MeasureParam.PrefixKey);
                if (prefix != null)
                    return prefix.Value;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Get or set the meta of the item
        /// </summary>
        public ItemMeta Meta { get; private set; }

        /// <summary>
        /// Gets the calculator
        /// </summary>
        ICalculator IMeasureItem.Calculator { get { return this.AssociatedItem.Calculator; } }

        /// <summary>
        /// Gets the Root
        /// </summary>
        ITopItem IMeasureItem.Root { get { return this; } }

        /// <summary>
        /// Gets the Parent
        /// </summary>
        IMeasureItem IMeasureItem.Parent { get { return null; } }

        /// <summary>
        /// Gets the belong folder
        /// </summary>
        public MeasureFolder Folder { get; private set; }

        /// <summary>
        /// The type of repeat mode
        /// </summary>
        internal RepetitionType RepetitionType { get; private set; }
        #endregion

        #region Methods

        public TopItem(ItemMeta itemMeta, MeasureFolder parentFolder)
        {
            this.Folder = parentFolder;

            this.Meta = itemMeta;

            // The meta creates the associated item with this instance as its parent; MeasureItem
            // then takes it as Root and leaves Parent null.
            _associatedItem = this.Meta.CreateItem(this);

            this.SortedSelectedItems = new List<IMeasureItem>();
            // Falls back to Normal when the meta has no repetition setting;
            // MeasureItem.AllowRepeatedlyMeasure reads this.
            this.RepetitionType = this.Meta.TryGetArgValue(MeasureParam.RepetitionKey, RepetitionType.Normal);
        }

        public void DownloadValueFromPreviousItem()
        {
            if (this.AssociatedItem != null)
            {
                this.AssociatedItem.DownloadValueFromPreviousItem();
            }
        }

        /// <summary>
        /// Executed by UI
        /// </summary>
        /// <returns>return true if success; otherwise, return false</returns>
        public bool Execute(PointInfo pointInfo)
        {
            return AssociatedItem.Execute(pointInfo);
        }

        /// <summary>
        /// Initialize with calc result
        /// </summary>
        /// <param name="measuredFeature">Calc result</param>
        /// <returns>Initialized successful</returns>
        public bool Initialize(IMeasuredFeature measuredFeature)
        {
            var result = AssociatedItem.Initialize(measuredFeature);
            //To active leaf items
            _associatedItem.OnPreviewSelectedItemChanging(null);

            return result;
        }

        /// <summary>
        /// 配置工具发生变化从配置文件中重新加载该工具
        /// </summary>
        /// <returns></returns>
        public bool Reload()
        {
            return this._associatedItem.Reload();
        }

        /// <summary>
        /// 注册/注销工具 工具箱
        /// </summary>
        /// <param name="isRegister">true：注册 false:注销</param>
        internal void Register(bool isRegister)
        {
            this._associatedItem.Register(isRegister);
        }

        /// <summary>
        /// Select specified item as current operational object
        /// </summary>        
        public void SelectItem(IMeasureItem needSelectItem)
        {
            // Items that belong to another top item, and null, are ignored.
            if (needSelectItem != null && ReferenceEquals(needSelectItem.Root, this))
            {
                var tempMeasureItem = needSelectItem as MeasureItem;
                var items = new List<MeasureItem>();

                // Walks the parents up to the top and inserts each at the front, so the list runs
                // from the outermost MeasureItem down to the item to select. A parent that is not
                // a MeasureItem ends the walk.
                while (tempMeasureItem != null)
                {
                    items.Insert(0, tempMeasureItem);
                    tempMeasureItem = tempMeasureItem.Parent as MeasureItem;
                }
                _associatedItem.OnPreviewSelectedItemChanging(items);
            }
        }

        /// <summary>
        /// Invoked when UI deactivates the top element
        /// Save results and set State flag
        /// </summary>
        public void OnDeActivate()
        {
            if (_associatedItem != null)
            {
                _associatedItem.OnDeActivate();
            }
        }

        /// <summary>
        /// Invoked when UI activates the top element
        /// </summary>
        public void OnActivate()
        {
            if (_associatedItem != null)
            {
                _associatedItem.OnActivate();
            }
        }

        /// <summary>
        /// Un-Execute an action
        /// </summary>
        /// <param name="action">Action to unexecute</param>
        internal void UnExecute(UnExecuteAction action)
        {
            _associatedItem.UnExecute(action);
        }

        private void OnSelectedItemChanged()
        {
            this.SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnFullDescriptionChanged()
        {
            this.DescriptionPostfixChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ChangeActiveIndex()
        {
            if (_associatedItem != null)
            {
                _associatedItem.ChangeActiveIndex();
            }
        }

        #endregion
    }
}
