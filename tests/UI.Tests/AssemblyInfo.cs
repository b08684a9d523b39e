using Xunit;

// The program keeps its state in singletons and in Data\ under the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
