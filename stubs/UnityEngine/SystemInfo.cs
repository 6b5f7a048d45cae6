// Stand-in for UnityEngine.SystemInfo (Unity engine): the device id, from the GAME_DEVICE_ID setting.
using System;

namespace UnityEngine
{
    public class SystemInfo
    {
        // From the environment variable GAME_DEVICE_ID, else "device-0001"; a host or test may set it.
        public static string deviceUniqueIdentifier { get; set; } =
            Environment.GetEnvironmentVariable("GAME_DEVICE_ID") is string id && id.Length > 0 ? id : "device-0001";
    }
}
