// The engine stand-in holds one world per process, as the Unity player does: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
