using Xunit;

// Mono may crash when test classes load assemblies on parallel threads (the leaf tests open sockets
// while others start), so the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
