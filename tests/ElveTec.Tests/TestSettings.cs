using Xunit;

// Windows Forms and the media graphs run one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
