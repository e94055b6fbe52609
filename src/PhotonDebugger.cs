/*
 * Counts messages reported through IncrementNumberOfMessages and, while debug is on, logs the
 * count about once per unscaled second before resetting it; the inspector toggles are copied to
 * the static flags every frame.
 */
using UnityEngine;

public class PhotonDebugger : MonoBehaviour
{
    private static int numberOfMessages = 0;
    public bool enableDebug;
    public bool enableDebugName;
    public static bool debug;
    public static bool debugName;
    float nextTimeToDebug = 0;

    void Start()
    {
        debug = enableDebug;
        debugName = enableDebugName;
    }

    void Update()
    {
        debug = enableDebug;
        debugName = enableDebugName;

        // Unscaled time keeps the one-second window independent of the time scale.
        if (Time.unscaledTime > nextTimeToDebug)
        {
            if (debug)
            {
                Debug.LogError("Messages sent this second: " + numberOfMessages);
            }

            nextTimeToDebug = Time.unscaledTime + 1f;
            numberOfMessages = 0;
        }
    }
    /// <summary>
    /// Counts every call even with debugging off; the name is logged only when it is non-empty and
    /// both flags are set.
    /// </summary>
    public static void IncrementNumberOfMessages(string name = "")
    {
        if(name != "" && debug && debugName)
            Debug.LogError(name);
        numberOfMessages++;
    }
}
