using Xunit;

// Mono 6.8 now and then aborts the test host when two test classes load assemblies at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
