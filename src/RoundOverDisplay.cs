/*
 * Ends the round once. ShowWinner picks the first room player whose "remaining" property is true,
 * finds that player's object by actor number and starts DisplayResults. After 3 s that shows the
 * game-over canvas with a message, and after 30 s more it returns to the lobby through the Game
 * Manager.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class RoundOverDisplay : MonoBehaviour {

    private bool roundOver;

    public CanvasHandler canvasHandler;

    public TMP_Text resultText;


    public bool IsRoundOver() {
        return roundOver;
    }

    public void ShowWinner() {
        // Later calls do nothing, so the results show once.
        if(roundOver) {
            return;
        }
        roundOver = true;
        Photon.Realtime.Player winningPhotonPlayer = GetWinningPhotonPlayer();

        // With no winner it only logs; a null player flows on and the loser message is shown.
        if(winningPhotonPlayer == null) {
            Debug.LogError("no photonView found");
        }

        PlayerBase playerBase = GetWinningPlayerBase(winningPhotonPlayer);

        StartCoroutine(DisplayResults(playerBase));
    }

    /// <summary>
    /// Real-time waits keep running if timeScale is changed.
    /// </summary>
    IEnumerator DisplayResults(PlayerBase player) {
        yield return new WaitForSecondsRealtime(3.0f);

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        canvasHandler.SetCanvasAsActive(CanvasHandler.CanvasType.GameOver);

        // The winner's player is switched to spectating.
        if(player) {
            player.SetSpectating(true);
        }
        
        string resultString = "";

        // The win text appears only on the winner's own client.
        if (player && player.photonView && player.photonView.IsMine) {
            resultString += "#1\nCongratulations!";
        }
        else {
            resultString += "Better luck next time!";
        }

        if(resultText) {
            resultText.SetText(resultString);
        }

        yield return new WaitForSecondsRealtime(30.0f);

        GameObject.FindGameObjectWithTag("Game Manager").GetComponent<GameLogicManager>().ReturnToLobby();

    }

    /// <summary>
    /// Null offline, outside a room, or when no player is still remaining; otherwise the first
    /// match in the dictionary's order.
    /// </summary>
    Photon.Realtime.Player GetWinningPhotonPlayer() {
        if (!PhotonNetwork.IsConnected || PhotonNetwork.CurrentRoom == null) {

            return null;
        }
        Dictionary<int, Photon.Realtime.Player> players = PhotonNetwork.CurrentRoom.Players;
        foreach (KeyValuePair<int, Photon.Realtime.Player> photonPlayer in players) {
            if (photonPlayer.Value.CustomProperties.TryGetValue("remaining", out object remaining)) {
                if ((bool)remaining == true) {
                    return photonPlayer.Value;
                }
            }
        }
        return null;
    }

    PlayerBase GetWinningPlayerBase(Photon.Realtime.Player photonPlayer) {
        if (photonPlayer == null) {
            Debug.LogError("not supplied a photonPlayer!");
            return null;
        }

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        for(int j=0; j< players.Length;j++) {
            PlayerBase playerBase = players[j].GetComponent<PlayerBase>();
            
            // Objects without a PhotonView are skipped.
            if (playerBase.photonView && playerBase.photonView.OwnerActorNr == photonPlayer.ActorNumber) {

                return playerBase;
            }
            
        }
        Debug.LogError("could not find winning player!");
        return null;
    }

}
