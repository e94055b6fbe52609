/*
 * Hides the join panel and shows the lobby and gameplay views; all three references must be
 * assigned.
 */
using UnityEngine;

public class LobbyPanelHandler : MonoBehaviour
{
    public GameObject joinPanelHolder, gameplayHolder, lobbyHolder;
    public void SetInLobbyPanelActive()
    {
        joinPanelHolder.SetActive(false);
        gameplayHolder.SetActive(true);
        lobbyHolder.SetActive(true);
    }
}
