// The shots of a match, as console lines: "[shot] <unit> <bullet> from x y" when a bullet (or a shell's burst)
// shows, and "[shot] <unit> <bullet> ends at x y" where it was last seen, at screen pixels as the "units" line
// gives them. Polled with the screen (ScreenWatch), so it covers every match: offline, online, the tutorial, the
// card preview.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example.Units
{
    public sealed class ShotWatch
    {
        private readonly Dictionary<Bullet, (string name, Vector2 at)> _flying = new Dictionary<Bullet, (string, Vector2)>(ReferenceEqualityComparer.Instance);
        private readonly Action<string> _write;

        public ShotWatch(Action<string> write)
        {
            _write = write;
        }

        public void Poll()
        {
            var seen = new HashSet<Bullet>(ReferenceEqualityComparer.Instance);
            if (Camera.main != null)
            {
                foreach (Bullet bullet in UnityEngine.Object.FindObjectsOfType<Bullet>())
                {
                    seen.Add(bullet);
                    Vector2 at = Touches.OnScreen(bullet.transform.position);
                    if (!_flying.TryGetValue(bullet, out var shot))
                    {
                        string unit = string.IsNullOrEmpty(bullet.ArmyName) ? bullet.GetComponentInParent<Army>()?.name : bullet.ArmyName;
                        shot.name = (unit ?? "?") + " " + bullet.name;
                        _write("[shot] " + shot.name + " from " + Point(at));
                    }
                    _flying[bullet] = (shot.name ?? "", at);
                }
            }
            foreach (Bullet gone in new List<Bullet>(_flying.Keys))
            {
                if (!seen.Contains(gone))
                {
                    _write("[shot] " + _flying[gone].name + " ends at " + Point(_flying[gone].at));
                    _flying.Remove(gone);
                }
            }
        }

        private static string Point(Vector2 p)
        {
            return (int)Math.Round(p.x) + " " + (int)Math.Round(p.y);
        }
    }
}
