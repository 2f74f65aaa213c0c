using Xunit;

namespace Tests
{
    // The engine stand-in is one world per process: tests that use it run one at a time.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection { }
}
