using Photon.Pun;
using UnityEngine;

/// <summary>
/// The Launcher scene's Join and Start buttons. Join connects, then joins a random room or makes
/// one when none is open; Start (master only) sends the map seed and takes the room to GameIsland.
/// </summary>
public class Launcher : MonoBehaviourPunCallbacks
{
    public LobbyPanelHandler lobbyPanelHandler;
    public GameGenerator gameGenerator;
    public Vector3 lobbySpawnPoint = new Vector3(0, 201, 0);   // Where the lobby player appears: where OutOfBounds puts a player back outside GameIsland

    public void Join()
    {
        // The master's scene loads are followed by everyone in the room.
        PhotonNetwork.AutomaticallySyncScene = true;
        PhotonNetwork.ConnectUsingSettings();
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        PhotonNetwork.CreateRoom(null);
    }

    public override void OnJoinedRoom()
    {
        lobbyPanelHandler.SetInLobbyPanelActive();
        PhotonNetwork.Instantiate("player", lobbySpawnPoint, Quaternion.identity);
    }

    public void StartGame()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            gameGenerator.SendRandomSeed(gameGenerator.GenerateSeed());
            PhotonNetwork.LoadLevel("GameIsland");
        }
    }
}
