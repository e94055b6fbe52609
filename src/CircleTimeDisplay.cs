/*
 * Shows a countdown to a stored target time as minutes and seconds on up to two text fields, and
 * tints a background image by whether the storm is waiting or active. Other scripts push the
 * target through SetNextStormTime and the state through SetStormWaiting, and Update reads both
 * every frame. The current time is Photon network time when connected and unscaled local time
 * otherwise, so a target must come from that same clock.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Photon.Pun;

public class CircleTimeDisplay : MonoBehaviour
{
    public TMP_Text circleTimerGameplayText;
    public TMP_Text circleTimerSpectatorText;

    public Image backgroundColor;

    private float nextCircleTime;
    private bool waiting;

    public Color waitingColor;
    public Color activeColor;

    // Start is called before the first frame update
    void Start()
    {
        // -1 marks that no target is set yet, so Update leaves the text untouched until
        // SetNextStormTime is first called.
        nextCircleTime = -1;
        waiting = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (waiting)
        {
            backgroundColor.color = waitingColor;
        }
        else
        {
            backgroundColor.color = activeColor;
        }

        if (nextCircleTime != -1)
        {
            float currentTime = 0;

            if (PhotonNetwork.IsConnected)
                currentTime = (float)PhotonNetwork.Time;
            else
                currentTime = Time.unscaledTime;

            float timerSeconds = nextCircleTime - currentTime;

            // Clamping means a target already passed shows 0:00 instead of a negative time.
            if (timerSeconds < 0)
                timerSeconds = 0;

            // For example, 125.7 seconds left gives "2" and "05", shown as 2:05.
            string minuteString = Mathf.Floor(timerSeconds / 60).ToString("0");
            string secondsString = (Mathf.Floor(timerSeconds % 60)).ToString("00");

            string timerString = minuteString + ":" + secondsString;

            if (circleTimerGameplayText)
            {
                circleTimerGameplayText.SetText(timerString);
            }
            if (circleTimerSpectatorText)
            {
                circleTimerSpectatorText.SetText(timerString);
            }


            
        }
    }

    public void SetNextStormTime(float nextStormTime)
    {
        nextCircleTime = nextStormTime;
    }

    public void SetStormWaiting(bool _waiting)
    {
        waiting = _waiting;
    }
}
