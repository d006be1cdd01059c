using Xunit;

// Mono 6.8 now and then aborts the test host when two test classes load assemblies at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The measure items' tests first: under Mono a start run before them leaves a measure feature unloadable (MeasureItemsCollection);
// the OB graph's last: they leave the print configuration unloadable (ObGraphCollection).
[assembly: TestCollectionOrderer("Alsaren.Tests.Foundation.MeasureItemsFirst", "Alsaren.Tests")]
