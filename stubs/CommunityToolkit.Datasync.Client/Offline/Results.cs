// Stand-in for CommunityToolkit.Datasync.Client (not served here) with only the members the app calls:
// outcome of a push or pull; the service's answers to failed requests are kept, reason phrase included.
namespace CommunityToolkit.Datasync.Client.Offline
{
    public class PushResult
    {
        internal Dictionary<string, HttpResponseMessage> Failed { get; } = new();

        public bool IsSuccessful => Failed.Count == 0;

        /// <summary>
        /// The failed operations by row id; they stay queued.
        /// </summary>
        public IReadOnlyDictionary<string, HttpResponseMessage> FailedRequests => Failed;
    }

    public class PullResult
    {
        internal Dictionary<string, HttpResponseMessage> Failed { get; } = new();

        public bool IsSuccessful => Failed.Count == 0;

        /// <summary>
        /// The failed reads by table endpoint; those tables keep their previous delta.
        /// </summary>
        public IReadOnlyDictionary<string, HttpResponseMessage> FailedRequests => Failed;
    }
}
