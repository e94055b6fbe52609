using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Simple GUI element to instantiate as "selector" to switch channels by clicking on their name Text.
/// </summary>
public class ChannelSelector : MonoBehaviour, IPointerClickHandler
{
    /// <summary>Set in Inspector. Used to limit to local client or none (all) users.</summary>
    public string Channel;


    // set by user of the prefab
    public void SetChannel(string channel)
    {
        Channel = channel;
        // Writes to the first Text found on this object or its children.
        Text t = GetComponentInChildren<Text>();
        t.text = Channel;
    }

    // executed by the EventSystem. Make sure the label has a "Box Collider 2D".
    public void OnPointerClick(PointerEventData eventData)
    {
        // Looked up at click time. A ChatGui must exist in the scene or this throws.
        ChatGui chatGui = FindObjectOfType<ChatGui>();
        chatGui.ShowChannel(this.Channel);
    }
}
