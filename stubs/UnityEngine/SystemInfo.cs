// Stand-in for Unity's SystemInfo (UnityEngine): the id of this device, which PlayFab logs in with.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string deviceId;

        /// <summary>
        /// Env var UNITY_DEVICE_ID, else a stable id of this machine and user (SHA-1 hex, as Unity
        /// gives on desktops). Settable, unlike Unity's: the start's option "the player's id on this
        /// device" sets it, so two players can run on one machine.
        /// </summary>
        public static string deviceUniqueIdentifier {
            get {
                if (deviceId == null) {
                    string fromEnv = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
                    deviceId = !string.IsNullOrEmpty(fromEnv) ? fromEnv
                        : Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
                }
                return deviceId;
            }
            set { deviceId = value; }
        }
    }
}
