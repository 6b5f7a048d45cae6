// Stand-in for UnityEngine.Networking.UploadHandler (Unity engine): the body a UnityWebRequest sends.
namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] body;
        // Sent as Content-Type when the request sets none.
        internal string defaultContentType = "application/octet-stream";
    }
}
