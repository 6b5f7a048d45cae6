// Stand-in for UnityEngine.Video.VideoPlayer (Unity engine): holds the URL of the clip to play (no video).
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url { get; set; }
    }
}
