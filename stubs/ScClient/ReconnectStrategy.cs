// Stand-in for ScClient.ReconnectStrategy (SocketCluster .NET client): how often and how many times to reconnect.
namespace ScClient
{
    public class ReconnectStrategy
    {
        internal int maxAttempts = int.MaxValue;

        internal int intervalMilliseconds = 3000;

        public ReconnectStrategy SetMaxAttempts(int attempts)
        {
            maxAttempts = attempts;
            return this;
        }
    }
}
