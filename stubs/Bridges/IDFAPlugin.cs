// Stand-in for the advertising-identifier plugin IDFAPlugin. There is no advertising identifier
// off the device, so SaveIDFA saves nothing; the calls are counted for a test to read.
using UnityEngine;

public class IDFAPlugin : MonoBehaviour
{
    public int SaveCount { get; private set; }

    public void SaveIDFA()
    {
        SaveCount++;
    }
}
