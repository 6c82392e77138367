using Xunit;

// One app runs in the test process, with one data folder, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalveVio.Tests.App
{
    /// <summary>
    /// The tests that drive the running app share it, as one phone runs one app.
    /// </summary>
    [CollectionDefinition(Name)]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
        public const string Name = "App";
    }
}
