/*
 * Parses a leading iOS version digit out of the operating system string.
 */
using UnityEngine;

public class HideOnOlderIOSVersions : MonoBehaviour
{
        float iOSVersion
        {
                get
                {
                        float retval = -1f;
                        string versionStr = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
                        // Only the first character is parsed, e.g. "iPhone OS 9.3" becomes "9.3"
                        // and yields 9.
                        float.TryParse(versionStr.Substring(0, 1), out retval);
                        return retval;
                }
        }
}
