/*
 * Counts, every frame, the room's players whose "remaining" custom property is true and shows the
 * count on the gameplay and spectator texts, either of which may be unset.
 */
using Photon.Pun;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PlayersRemainingDisplay : MonoBehaviour {
    public TMP_Text playersRemainingGameplayText;
    public TMP_Text playersRemainingSpectatorText;

    /// <summary>
    /// Stays -1 until the first frame spent in a room; after leaving it keeps the last count.
    /// </summary>
    private int remainingPlayers = -1;

    void Update() {
        if (!PhotonNetwork.IsConnected || PhotonNetwork.CurrentRoom == null) {
            return;
        }

        Dictionary<int, Photon.Realtime.Player> players = PhotonNetwork.CurrentRoom.Players;

        remainingPlayers = 0;

        foreach (KeyValuePair<int, Photon.Realtime.Player> photonPlayer in players) {
            // Players without the property are not counted.
            if (photonPlayer.Value.CustomProperties.TryGetValue("remaining", out object remaining)) {
                if ((bool)remaining == true) {
                    remainingPlayers++;
                }
            }
        }

        if (playersRemainingGameplayText) {
            playersRemainingGameplayText.SetText(remainingPlayers.ToString());
        }

        if (playersRemainingSpectatorText) {
            playersRemainingSpectatorText.SetText(remainingPlayers.ToString());
        }
    }

    public int GetRemainingPlayers() {
        return remainingPlayers;
    }
}
