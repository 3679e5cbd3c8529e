/*
 * Derives an integer version at startup by keeping only the digits of the application version, so
 * 1.2.10 becomes 1210; on parse failure it logs an error and stays 0.
 */
using UnityEngine;

public static class AppMetadata {
    private static int versionNumber;

    public static int VersionNumber => versionNumber;

    [RuntimeInitializeOnLoadMethod]
    private static void Init() {
        var versionString = Application.version;
        var digitsOnly = string.Empty;
        for (var i = 0; i < versionString.Length; ++i) {
            var c = versionString[i];
            if (char.IsDigit(c)) {
                digitsOnly += c;
            }
        }

        if(!int.TryParse(digitsOnly, out versionNumber)) {
            Debug.LogErrorFormat("Failed to distill version number from '{0}'", versionString);
        }
    }
}
