// Stand-in for Photon Chat's demo UI ChatGui: the Text that shows the selected channel. No chat server is here,
// so a channel holds no messages and shows its name alone.
using UnityEngine;
using UnityEngine.UI;

public class ChatGui : MonoBehaviour
{
    public Text CurrentChannelText;
    public string selectedChannelName = "";

    /// <summary>Selects that channel and shows it.</summary>
    public void ShowChannel(string channelName)
    {
        if (string.IsNullOrEmpty(channelName)) return;
        selectedChannelName = channelName;
        if (CurrentChannelText) CurrentChannelText.text = channelName;
    }
}
