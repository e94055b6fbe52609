/*
 * Stores a count of defeated players that other scripts set and read, and every frame writes it to
 * whichever of the gameplay and spectator text fields are assigned.
 */
using TMPro;
using UnityEngine;

public class DefeatedCounterDisplay : MonoBehaviour
{

    public TMP_Text defeatedPlayersCountGameplayText;
    public TMP_Text defeatedPlayersCountSpectatorText;

    /// <summary>
    /// Only SetDefeatedPlayersCount changes this, and the text shows a new value on the next
    /// Update.
    /// </summary>
    private int defeatedPlayersCount = 0;

    // Update is called once per frame
    void Update()
    {
        if(defeatedPlayersCountGameplayText)
        {
            defeatedPlayersCountGameplayText.SetText(defeatedPlayersCount.ToString());
        }

        if (defeatedPlayersCountSpectatorText)
        {
            defeatedPlayersCountSpectatorText.SetText(defeatedPlayersCount.ToString());
        }
    }

    public int GetDefeatedPlayersCount()
    {
        return defeatedPlayersCount;
    }
    public void SetDefeatedPlayersCount(int _defeatedPlayersCount)
    {
        defeatedPlayersCount = _defeatedPlayersCount;
    }

}
