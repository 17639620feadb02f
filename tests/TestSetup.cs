using Xunit;

// The engine stand-in and the game's singletons are process-wide, as in a Unity player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
