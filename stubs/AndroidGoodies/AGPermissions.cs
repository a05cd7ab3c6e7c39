// Stand-in for Android Goodies' runtime permissions (DeadMosquito.AndroidGoodies.AGPermissions): the stand-in is the device, the host plays the user.
using System;
using System.Collections.Generic;

namespace DeadMosquito.AndroidGoodies
{
    public static class AGPermissions
    {
        public const string READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
        public const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";

        public enum PermissionStatus
        {
            Granted,
            Denied
        }

        public class PermissionRequestResult
        {
            public PermissionRequestResult(string permission, PermissionStatus status, bool shouldShowRequestPermissionRationale)
            {
                Permission = permission;
                Status = status;
                ShouldShowRequestPermissionRationale = shouldShowRequestPermissionRationale;
            }

            public string Permission { get; private set; }
            public PermissionStatus Status { get; private set; }
            public bool ShouldShowRequestPermissionRationale { get; private set; }
        }

        private static readonly HashSet<string> granted = new HashSet<string>();

        public static bool UserGrants = true; // host hook: the user's answer to the next requests (true: allow, false: deny)
        public static bool ShowsRationale = true; // host hook: after a denial, whether the device would still show its dialog (false: "don't ask again")
        public static readonly List<string[]> Requests = new List<string[]>(); // host hook: the permission lists of every RequestPermissions call

        public static bool IsPermissionGranted(string permission)
        {
            return permission != null && granted.Contains(permission);
        }

        // Answers at once: permissions already held come back granted, the others get the user's answer.
        public static void RequestPermissions(string[] permissions, Action<PermissionRequestResult[]> onRequestPermissionsResults)
        {
            permissions = permissions ?? new string[0];
            Requests.Add((string[])permissions.Clone());
            PermissionRequestResult[] results = new PermissionRequestResult[permissions.Length];
            for (int i = 0; i < permissions.Length; i++)
            {
                if (IsPermissionGranted(permissions[i]) || UserGrants)
                {
                    SetPermissionGranted(permissions[i], true);
                    results[i] = new PermissionRequestResult(permissions[i], PermissionStatus.Granted, false);
                }
                else
                {
                    results[i] = new PermissionRequestResult(permissions[i], PermissionStatus.Denied, ShowsRationale);
                }
            }
            if (onRequestPermissionsResults != null)
            {
                onRequestPermissionsResults(results);
            }
        }

        // Called by EngineLoop.Reset: grants or revokes a permission on the device
        public static void SetPermissionGranted(string permission, bool isGranted)
        {
            if (isGranted)
            {
                granted.Add(permission);
            }
            else
            {
                granted.Remove(permission);
            }
        }

        // Called by EngineLoop.Reset: a fresh install (nothing granted, user allows, rationale shown, no requests) and a fresh AGSettings
        internal static void Reset()
        {
            granted.Clear();
            UserGrants = true;
            ShowsRationale = true;
            Requests.Clear();
            AGSettings.Reset();
        }
    }
}
