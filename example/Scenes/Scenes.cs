// The build's scene list, as the host registers it: "preload" (0), "menu" (1), "Tutorial" (2).
using UnityEngine.SceneManagement;

namespace Example.Scenes
{
    public static class Scenes
    {
        public const string Preload = "preload";
        public const string Menu = "menu";
        public const string Tutorial = "Tutorial";

        public static void RegisterAll()
        {
            SceneManager.Register(Preload, 0, PreloadScene.Create);
            SceneManager.Register(Menu, 1, MenuScene.Create);
            SceneManager.Register(Tutorial, 2, TutorialScene.Create);
        }
    }
}
