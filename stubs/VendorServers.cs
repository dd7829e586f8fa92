// In-process stand-ins for the three vendor servers src contacts. Each always refuses, so the project's own
// licence, trial and code checks stay in force and conclude "no access":
//   - licence server (LicenseManager.cs, GET check_license.php): the licence is inactive ({"isActive":0}),
//     which LicenseManager reads as "Account Suspended by Server." and runs its access-denied sequence;
//   - trial activation server (TrialManager.cs, POST admin-ajax.php): this device already had its trial
//     ({"status":"exists",...}), which TrialManager shows as "This device has already used a trial.";
//   - code validation server (LevelChanger.cs, POST validate_license.php): the code is not valid (no
//     "status":"success"), which LevelChanger shows as "Invalid or Used Code.".
// Routing: src names these endpoints in plain text, so each stand-in lists the endpoint it answers for
// (copied from src) and UnityWebRequest asks TryAnswer before sending anything. The match is on scheme, host
// and path; the query (key, timestamps) and form fields are not inspected. Every other URL goes to the
// real network stack (in this sandbox only loopback answers).
using System;

public static class VendorServers
{
    private static readonly (string endpoint, string refusal)[] Servers =
    {
        ("https://licensing.example/check_license.php", "{\"isActive\":0}"),
        ("https://trial-activation.example/wp-admin/admin-ajax.php",
            "{\"status\":\"exists\",\"message\":\"This device has already used a trial.\"}"),
        ("https://sim-vendor.example/validate_license.php", "{\"status\":\"invalid\",\"message\":\"Invalid or used code.\"}"),
    };

    /// <summary>True when url is one of the vendor endpoints; then code and body hold the server's refusal.</summary>
    public static bool TryAnswer(string url, out long code, out string body)
    {
        code = 0;
        body = null;
        if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return false;
        string endpoint = uri.GetLeftPart(UriPartial.Path);
        foreach (var server in Servers)
        {
            if (!string.Equals(endpoint, server.endpoint, StringComparison.OrdinalIgnoreCase)) continue;
            code = 200;
            body = server.refusal;
            return true;
        }
        return false;
    }
}
