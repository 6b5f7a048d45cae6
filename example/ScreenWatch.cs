// What the screen would show, as console lines: label texts that change on active objects, panels and
// dialogs shown or hidden, the dialog box's text and buttons when it opens, and a match's shots (Units.ShotWatch).
// Polled by the host loop.
using System;
using System.Collections.Generic;
using Example.Scenes;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public sealed class ScreenWatch
    {
        private readonly Dictionary<UILabel, string> _labels = new Dictionary<UILabel, string>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<GameObject, bool> _panels = new Dictionary<GameObject, bool>(ReferenceEqualityComparer.Instance);
        private readonly Action<string> _write;
        private readonly Units.ShotWatch _shots;
        private string _scene;

        public ScreenWatch(Action<string> write)
        {
            _write = write;
            _shots = new Units.ShotWatch(write);
        }

        public void Poll()
        {
            // A scene load destroys the last scene's panels (a reload of the same scene too).
            bool loaded = Build.Panels.RemoveAll(p => p == null) > 0;
            string scene = SceneManager.GetActiveScene().name;
            if (scene != _scene || loaded)
            {
                _write("[scene] " + scene);
                _scene = scene;
            }
            foreach (GameObject gone in new List<GameObject>(_panels.Keys))
            {
                if (gone == null)
                {
                    _panels.Remove(gone);
                }
            }
            foreach (GameObject panel in Build.Panels)
            {
                bool shown = panel.activeInHierarchy;
                _panels.TryGetValue(panel, out bool was);
                if (shown != was)
                {
                    _write((shown ? "[show] " : "[hide] ") + Path(panel));
                    if (shown && panel.name == "Dialog")
                    {
                        DescribeDialog(panel);
                    }
                }
                _panels[panel] = shown;
            }
            foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
            {
                string text = label.text ?? "";
                _labels.TryGetValue(label, out string was);
                if (text != (was ?? ""))
                {
                    _write("[label] " + Path(label.gameObject) + " = " + text);
                }
                _labels[label] = text;
            }
            foreach (UILabel gone in new List<UILabel>(_labels.Keys))
            {
                if (gone == null)
                {
                    _labels.Remove(gone);
                }
            }
            _shots.Poll();
        }

        // The dialog's buttons that are showing (OK, or Yes/No).
        private void DescribeDialog(GameObject dialog)
        {
            var buttons = new List<string>();
            foreach (UIButton b in dialog.GetComponentsInChildren<UIButton>())
            {
                buttons.Add(b.name);
            }
            _write("[dialog] buttons: " + string.Join(", ", buttons));
        }

        public static string Path(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }
    }
}
