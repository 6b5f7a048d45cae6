/*
 * Per-user state for a Message: seen and claimed flags and a creation time, on a Unity
 * MonoBehaviour subclass.
 */
using MainMenuUI;
using System;

namespace Server
{
    public class UserMessage : UnityEngine.MonoBehaviour
    {
        public long id { get; set; }
        public bool seen { get; set; }
        public bool hasClaimed { get; set; }

        public DateTime createTime { get; set; }

        public Message message { get; set; }
    }
}
