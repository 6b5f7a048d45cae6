// Where the match's field sits (what the match scene's layout holds): the camera looking at it, the two 3x3 grids
// (the right one is turned to face left by MatchManager.Flip, so its cells run from its origin leftward), the two
// halves of the screen that a tap on open ground hits (Area), and the match's sounds.
using TrueSync;
using UnityEngine;
using Example.Scenes;

namespace Example.Units
{
    public static class MatchField
    {
        public static void Arrange(Camera camera, Grid left, Grid right, Area leftArea, Area rightArea, MatchManager manager)
        {
            camera.gameObject.tag = "MainCamera";
            camera.orthographicSize = 3f;
            // In the units' plane, so the game's depth (a unit's z less the camera's) is 0 from either side when
            // MatchUIManager turns the camera's pivot; its rays start 10 in front of it.
            camera.transform.position = new Vector3(0f, 0f, 0f);
            camera.nearClipPlane = -10f;
            left.transform.position = new Vector3(-4.5f, -1.5f, 0f);
            right.transform.position = new Vector3(4.5f, -1.5f, 0f);
            foreach (Area area in new[] { leftArea, rightArea })
            {
                // On the camera's pivot, behind the units as the camera sees them from either side (a tap on a unit hits
                // the unit first, a line between two units meets no Area); the pivot's turn takes the left Area, the
                // screen's left, under the units shown there.
                BoxCollider ground = area.gameObject.AddComponent<BoxCollider>();
                ground.size = new Vector3(5f, 6f, 0.1f);
                area.transform.localPosition = new Vector3(area == leftArea ? -2.5f : 2.5f, 0f, 1f);
            }
            // Win, draw, lose.
            Build.Set(manager, "audioClips", new[] { new AudioClip { name = "win" }, new AudioClip { name = "draw" }, new AudioClip { name = "lose" } });
            Build.Set(manager, "audioSource", manager.GetComponent<AudioSource>());
            Build.Set(manager.GetComponent<MatchMusicManager>(), "clips", new[] { new AudioClip { name = "music1" }, new AudioClip { name = "music2" } });
        }
    }
}
