/*
 * A view over SourceCollection: items are filtered through the Filter event, sorting and grouping
 * are keyed by property-name strings, and Refresh reapplies the view.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Alsaren.Collections;
// 抽象接口，不用wpf库
public interface ICollectionViewContainer
{
    event EventHandler<CollectionFilterEventArgs>? Filter;

    IEnumerable Control { get; }
    bool IsEmpty { get; }
    IEnumerable SourceCollection { get; }

    bool Contains(object item);
    void Refresh();
    void ClearSortDescriptions();
    void AddSortDescription(string propertyName, ListSortDirection direction);
    void AddGroupDescription(string propertyName, StringComparison comparison);
    void ClearGroupDescriptions();
}
