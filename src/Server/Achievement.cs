/*
 * Plain data for one achievement definition; UserAchievement compares the player's progress
 * against its value.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Server
{
    public class Achievement
    {
        public uint ID;
        public string key;
        public int value;
        public int order;
        public int star;
    }
}
