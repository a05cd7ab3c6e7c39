// Stand-in for Android Goodies' settings screens (DeadMosquito.AndroidGoodies.AGSettings): records which screens would open.
using System.Collections.Generic;

namespace DeadMosquito.AndroidGoodies
{
    public static class AGSettings
    {
        public static readonly List<string> OpenedApplicationDetails = new List<string>(); // host hook: packages whose details screen was opened

        public static void OpenApplicationDetailsSettings(string package)
        {
            OpenedApplicationDetails.Add(package);
        }

        // Called by EngineLoop.Reset: forgets the opened screens (AGPermissions.Reset calls it too)
        internal static void Reset()
        {
            OpenedApplicationDetails.Clear();
        }
    }
}
