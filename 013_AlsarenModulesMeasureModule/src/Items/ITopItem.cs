// Written for the build: declared nowhere in the sources; only the members its callers use.
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Modules.MeasureModule.Applications;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule.Items
{
    /// <summary>
    /// Adds to IMeasureItem the members that act on a top item rather than only describe it:
    /// Initialize takes an IMeasuredFeature, Execute takes a PointInfo, and Initialize, Execute and
    /// Reload each return a bool; SelectItem takes the item to select, beside the SelectedItem and
    /// SortedSelectedItems getters and the SelectedItemChanged event.
    /// </summary>
    public interface ITopItem : IMeasureItem
    {
        event EventHandler SelectedItemChanged;

        IMeasureItem AssociatedItem { get; }

        IMeasureItem SelectedItem { get; }

        IList<IMeasureItem> SortedSelectedItems { get; }

        MeasureFolder Folder { get; }

        bool SupportRetain { get; }

        void DownloadValueFromPreviousItem();

        bool Execute(PointInfo pointInfo);

        bool Initialize(IMeasuredFeature measuredFeature);

        bool Reload();

        void SelectItem(IMeasureItem needSelectItem);

        void OnActivate();

        void OnDeActivate();

        void ChangeActiveIndex();
    }
}
