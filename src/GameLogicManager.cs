/*
 * Polls the Photon room every frame to end the round and to move the camera onto another player
 * once the local player is out. Update shows the winner when at most one player remains. If the
 * local player is neither found nor spectating a remote player and no spawn is in progress, it
 * switches the camera to a new target and marks that target spectating. A remaining-player count
 * of -1 skips both checks. ReturnToLobby leaves the room, disconnects and reloads scene 0.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLogicManager : MonoBehaviour
{
    // these are for win/loss
    public PlayersRemainingDisplay playersRemainingDisplay;
    private BasicCameraBehaviour basicCameraBehaviour;
    public RoundOverDisplay roundOverDisplay;
    public StartMatch startMatch;

    private GameObject player;
    private bool localPlayerFound = false;

    void Start()
    {
        // Needs an object tagged Camera Pivot to exist, or reading transform on the null result
        // throws.
        Transform cameraPivot = GameObject.FindGameObjectWithTag("Camera Pivot").transform;

        basicCameraBehaviour = cameraPivot.GetChild(0).GetComponent<BasicCameraBehaviour>();
    }
    void Update()
    {
        if (PhotonNetwork.IsConnected && PhotonNetwork.CurrentRoom != null)
        {
            // check for round end
            if (playersRemainingDisplay.GetRemainingPlayers() != -1 && playersRemainingDisplay.GetRemainingPlayers() <= 1 && !roundOverDisplay.IsRoundOver())
            {
                roundOverDisplay.ShowWinner();
            }

            // check for player out of pool
            if (playersRemainingDisplay.GetRemainingPlayers() != -1 && !IsCurrentlyPlaying() && !IsCurrentlySpectatingPlayer() && !startMatch.spawningPlayer)
            {
                Transform cameraTarget = PlayerBase.GetNewCameraTargetTransform();
                if (cameraTarget)
                {
                    player = cameraTarget.gameObject;
                    cameraTarget.GetComponent<PlayerBase>().SetSpectating(true);
                    basicCameraBehaviour.ChangeCameraTarget(cameraTarget);
                }
            }

        }

    }

    public void ReturnToLobby()
    {
        StartCoroutine(TotalDisconnect());
    }

    IEnumerator TotalDisconnect()
    {
        if(PhotonNetwork.InRoom)
            PhotonNetwork.LeaveRoom(true);

        PhotonNetwork.Disconnect();

        // Polls each frame until Photon reports disconnection, so the scene load never runs while
        // still connected.
        while (PhotonNetwork.IsConnected)
        {
            Debug.Log("waiting");
            yield return null;
        }


        SceneManager.LoadScene(0);
    }

    private bool IsCurrentlyPlaying()
    {
        // Caches the local player: once found, later calls skip the tag search for as long as that
        // object still exists.
        if(localPlayerFound && player)
        {
            return true;
        }

        // Offline, any object tagged Player counts as the local player.
        if (!PhotonNetwork.IsConnected)
        {
            player = GameObject.FindGameObjectWithTag("Player");
            return player != null;
        }
        
        GameObject[] playerList = GameObject.FindGameObjectsWithTag("Player");

        for (int i = 0; i < playerList.Length; i++)
        {
            var photonView = playerList[i].GetPhotonView();
            if (photonView && photonView.IsMine)
            {
                player = playerList[i];
                localPlayerFound = true;
                return true;
            }
        }

        return false;
    }
    private bool IsCurrentlySpectatingPlayer()
    {
        if (!PhotonNetwork.IsConnected)
        {
            return false;
        }

        GameObject[] playerList = GameObject.FindGameObjectsWithTag("Player");

        for (int i = 0; i < playerList.Length; i++)
        {
            var photonView = playerList[i].GetPhotonView();
            // Only remote players flagged as spectating count; IsMine excludes the local player's
            // own view.
            if (photonView && !photonView.IsMine && playerList[i].GetComponent<PlayerBase>().IsSpectating())
            {
                return true;
            }
        }

        return false;
    }
}
