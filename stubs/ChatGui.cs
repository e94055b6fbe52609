// Stand-in for Photon Chat's demo UI ChatGui: the Text that shows the selected channel. No chat server is here,
// so a channel holds no messages and shows its name alone.
using UnityEngine;
using UnityEngine.UI;

public class ChatGui : MonoBehaviour
{
    public Text CurrentChannelText;

    /// <summary>Shows that channel.</summary>
    public void ShowChannel(string channelName)
    {
        if (string.IsNullOrEmpty(channelName)) return;
        if (CurrentChannelText) CurrentChannelText.text = channelName;
    }
}
