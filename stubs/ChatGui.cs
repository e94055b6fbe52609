// Stand-in for Photon Chat's demo UI ChatGui: per-channel message lists and the Text that shows the selected channel.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChatGui : MonoBehaviour
{
    /// <summary>Shows the selected channel: its name, then one message a line.</summary>
    public Text CurrentChannelText;
    public string selectedChannelName = "";
    [NonSerialized] Dictionary<string, List<string>> channels = new Dictionary<string, List<string>>();

    /// <summary>Selects that channel and shows its name and messages.</summary>
    public void ShowChannel(string channelName)
    {
        if (string.IsNullOrEmpty(channelName)) return;
        selectedChannelName = channelName;
        if (CurrentChannelText) CurrentChannelText.text = string.Join("\n", new[] { channelName }.Concat(Messages(channelName)));
    }


    /// <summary>The channel's messages as shown, "sender: message".</summary>
    public IReadOnlyList<string> Messages(string channelName)
    {
        List<string> list;
        return channels.TryGetValue(channelName, out list) ? list : new List<string>();
    }
}
