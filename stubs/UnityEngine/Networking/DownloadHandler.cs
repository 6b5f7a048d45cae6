// Stand-in for UnityEngine.Networking.DownloadHandler (Unity engine): the answer body of a UnityWebRequest.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] body = new byte[0];

        public byte[] data => body;

        // The body as UTF-8 text ("" before the answer or when none came).
        public string text => Encoding.UTF8.GetString(body);
    }
}
