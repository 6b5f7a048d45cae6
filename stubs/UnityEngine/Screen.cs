// Stand-in for UnityEngine.Screen (Unity engine): the screen size in pixels (1920x1080 unless a host sets it).
namespace UnityEngine
{
    public class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;
    }
}
