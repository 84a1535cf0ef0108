// Stand-in for Standard Assets' CrossPlatformInputManager: here input comes only from the host, through Input.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static bool GetButtonDown(string name) { return Input.GetButtonDown(name); }
    }
}
