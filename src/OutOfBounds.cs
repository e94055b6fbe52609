/*
 * Trigger volume for players: in the GameIsland scene it flags the player out of bounds and sets
 * health to -100, elsewhere it moves them to (0, 201, 0).
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OutOfBounds : MonoBehaviour
{
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            // While connected, only the owning client handles a networked player; remote copies
            // are ignored.
            if (col.gameObject.GetPhotonView() && !col.gameObject.GetPhotonView().IsMine && PhotonNetwork.IsConnected)
                return;

            if (SceneManager.GetActiveScene().name == "GameIsland")
            {
                col.gameObject.GetComponent<PlayerBase>().outOfBounds = true;
                col.gameObject.GetComponent<PlayerBase>().playerHealth = -100;
            }
            else
                col.gameObject.transform.position = new Vector3(0, 201, 0);
           
        }
    }
}
