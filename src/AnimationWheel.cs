/*
 * Opens and closes an emote wheel with the B key and plays emotes on the local player's animator.
 * Update finds the player lazily and flips the wheel on each B press. It stops the dance once when
 * the shared static emoteActive flag goes from true to false, using lastEmoteValue to remember the
 * last value it saw. ActivateEmote starts a dance, closes the wheel and locks the cursor.
 * StopEmote undoes the animator changes.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnimationWheel : MonoBehaviour
{
    private PlayerBase myPlayer = null;

    [HideInInspector]
    public static bool toggleWheel = false;

    [HideInInspector]
    public static bool emoteActive = false;

    public List<GameObject> emoteTexts;

    private bool lastEmoteValue = false;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //Gets local player if not Client
        if (myPlayer == null)
        {
            // The lookup repeats every frame until a player is found.
            GetLocalPlayer();
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            if (toggleWheel == true)
            { 
                ResetWheel(false);
            }
            else
            {
                ResetWheel(true);
            }
        }

        // This fires only on a true-to-false change of emoteActive. StopEmote then resets
        // lastEmoteValue, so it runs once per emote.
        if (emoteActive != lastEmoteValue && emoteActive == false)
        {
            StopEmote();
        }
    }

    private void GetLocalPlayer()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");

        // The loop does not break, so the last matching player wins. When offline, every tagged
        // player matches.
        foreach (GameObject player in players)
        {
            PlayerBase tempPlayer = player.GetComponent<PlayerBase>();
            if (tempPlayer.photonView && tempPlayer.photonView.IsMine && PhotonNetwork.IsConnected)
            {
                myPlayer = tempPlayer;
            }
            else if (tempPlayer.photonView == null || !PhotonNetwork.IsConnected)
            {
                myPlayer = tempPlayer;
            }
        }

    }

    public void DisplayName(Transform obj)
    {
        obj.GetChild(0).gameObject.SetActive(true);
    }

    public void HideName(Transform obj)
    {
        obj.GetChild(0).gameObject.SetActive(false);
    }

    public void ActivateEmote(int emoteNum)
    {
        // "Dance Number" is set before the trigger fires, so the animator picks up the chosen
        // dance.
        myPlayer.anim.SetInteger("Dance Number", emoteNum);
        myPlayer.anim.SetTrigger("Start Dancing");
        myPlayer.anim.applyRootMotion = true;

        ResetWheel(false);
        
        // StopEmote puts layer 4's weight back to 0.
        myPlayer.anim.SetLayerWeight(4, 1);
        emoteActive = true;
        lastEmoteValue = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void StopEmote()
    {
        myPlayer.anim.SetTrigger("Stop Dancing");
        myPlayer.anim.applyRootMotion = false;
        myPlayer.anim.SetLayerWeight(4, 0);
        lastEmoteValue = false;
    }

    public void ResetWheel(bool toggle)
    {
        // The first child's active state flips no matter what the argument is. Example: one B
        // press with the wheel hidden shows it and sets toggleWheel to true.
        transform.GetChild(0).gameObject.SetActive(!transform.GetChild(0).gameObject.activeInHierarchy);
        if (emoteTexts.Count > 0)
        {
            for (int i = 0; i < emoteTexts.Count; i++)
            {
                emoteTexts[i].SetActive(false);
            }
        }

        toggleWheel = toggle;
    }
}
