// Stand-in for UnityEngine.Application (Unity engine): app id, frame rate, reachability; OpenURL only logs,
// Quit asks the host to stop (Host.quitRequested).
namespace UnityEngine
{
    public class Application
    {
        public static string identifier
        {
            get { return "com.example.cardgame"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // Settable by a host or test to simulate a device offline.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.quitRequested = true;
        }
    }
}
