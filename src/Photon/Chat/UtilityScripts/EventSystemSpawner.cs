using UnityEngine;
using UnityEngine.EventSystems;

namespace Photon.Chat.UtilityScripts
{
    /// <summary>
    /// This allow easier creation of UI in runtime, as the new Unity UI will automatically spawn the EventSystem into the objects scene
    /// when a new UI Object is created from the GameObject Menu and when the EventSystem is required and found in the Scene.
    /// This Script ensures you always have a Scene EventSystem.
    /// </summary>
    public class EventSystemSpawner : MonoBehaviour
    {
        /// <summary>Called by Unity during initialization phase.</summary>
        private void Start()
        {
            // Unity UI receives no pointer or keyboard input without an EventSystem. One with a
            // standalone input module is created only when none is found.
            EventSystem esys = FindObjectOfType<EventSystem>();
            if (esys == null)
            {
                GameObject eventSystem = new GameObject("EventSystem");
                eventSystem.AddComponent<EventSystem>();
                eventSystem.AddComponent<StandaloneInputModule>();
            }
        }
    }
}
