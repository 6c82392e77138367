using Xunit;

// The app's settings live in one data folder for the whole run, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalveVio.Tests.Remote
{
    /// <summary>
    /// The tests of remote jobs share one running BookServer.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ServerCollection : ICollectionFixture<BookServerFixture>
    {
        public const string Name = "BookServer";
    }
}
