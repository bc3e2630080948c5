using Xunit;

// ServerSettings reads its files from the working directory, which the tests change.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
