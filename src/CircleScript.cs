using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

/// <summary>
/// Drives a storm circle whose parent transform is scaled and moved; the master client picks shrink
/// points and replays them to others by buffered RPC, offline play runs the same steps locally.
/// </summary>
public class CircleScript : MonoBehaviour
{
    //variables
    public List<int> stormTimes;

    public GameObject smog;

    //private variables
    private Transform circle;
    private float circleSize;

    private Vector2 lastPoints;

    private int damageRate = 1;
    private int circleNum = 0;
    /// <summary>
    /// Target diameter of the first shrink; each finished shrink halves it, so 900, 450, 225, 112.5
    /// and so on.
    /// </summary>
    private float startSize = 900;

    private PhotonView view;

    private CircleTimeDisplay circleTimeDisplay;

    private bool shrinking;
    private Coroutine playerInStorm;

    void Start()
    {
        // The script sits on a child, so the scaled and moved object is the parent.
        circle = transform.parent;
        circleSize = startSize;

        view = GetComponent<PhotonView>();

        //finds the circle timer display
        GameObject gameManager = GameObject.FindGameObjectWithTag("Game Manager");
        if (gameManager)
        {
            circleTimeDisplay = gameManager.GetComponent<CircleTimeDisplay>();
        }
        else
            Debug.Log("Can't find object with tag Game Manager");

        //Starts our circle shrinking
        StartCoroutine(WaitAndStartCircle());
    }

    private IEnumerator WaitAndStartCircle()
    {
        // Loops over the other players, yielding 0.2s for any whose "READY" property is false,
        // before the first countdown starts.
        foreach(Player p in PhotonNetwork.PlayerListOthers)
        {
            ExitGames.Client.Photon.Hashtable customProperties = p.CustomProperties;

            if (customProperties.ContainsKey("READY"))
            {
                if ((bool)customProperties["READY"] == false)
                {
                    yield return new WaitForSecondsRealtime(0.2f);
                    p.CustomProperties = customProperties;
                }
            }
        }

        //if we're in gameplay and we're in multiplayer, the master client handles circle movement and sync's it with everyone else
        if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient && view)
        {
            PhotonDebugger.IncrementNumberOfMessages("circle");
            // Buffered so that clients joining later still get the countdown target; the time is
            // in shared network time so every client counts to the same moment.
            view.RPC("SetStormTime", RpcTarget.AllBuffered, (float)PhotonNetwork.Time + stormTimes[circleNum]);
            if (circleTimeDisplay)
                circleTimeDisplay.SetNextStormTime((float)PhotonNetwork.Time + stormTimes[circleNum]);
            yield return new WaitForSecondsRealtime(stormTimes[circleNum]);
        }
        else if (!PhotonNetwork.IsConnected)
        {
            if (circleTimeDisplay)
                circleTimeDisplay.SetNextStormTime(Time.unscaledTime + stormTimes[circleNum]);
            yield return new WaitForSecondsRealtime(stormTimes[circleNum]);
        }
        else
        {
            // Non-master clients poll there; their circle moves through the master's RPCs.
            StartCoroutine(ShrinkCircleUntilNothingIsLeft());
            yield break;
        }

        //shrinks the circle to a random point, the new points is decided by the master client and synced with other clients
        Vector2 circlePoints = circle.localScale.x > 1200 ? Random.insideUnitCircle * 281.8f : Random.insideUnitCircle * (circle.localScale.x / 2 - (circleSize / 2)) + lastPoints;
        PhotonDebugger.IncrementNumberOfMessages("circle");
        // Sent to the others only, since this client starts the same shrink itself just below.
        view.RPC("StartCircleShrinkToPoints", RpcTarget.OthersBuffered, circlePoints);

        yield return StartCoroutine(ShrinkCircleToPoints(circlePoints));

        //code so that we reload the circle timer UI to display the next time that the circle will shrink. 
        if(circleTimeDisplay)
        {
            circleTimeDisplay.SetNextStormTime(((PhotonNetwork.IsConnected) ? (float)PhotonNetwork.Time : Time.unscaledTime) + stormTimes[circleNum]);
        }
            

        yield return new WaitForSecondsRealtime(stormTimes[circleNum]);

        //shrinks the circle again to a point
        circlePoints = circle.localScale.x > 1200 ? Random.insideUnitCircle * 281.8f : Random.insideUnitCircle * (circle.localScale.x / 2 - (circleSize / 2)) + lastPoints;
        PhotonDebugger.IncrementNumberOfMessages("circle");
        view.RPC("StartCircleShrinkToPoints", RpcTarget.OthersBuffered, circlePoints);
        yield return StartCoroutine(ShrinkCircleToPoints(circlePoints));

        //Now, we shrink the circle until we can't shrink it anymore
        StartCoroutine(ShrinkCircleUntilNothingIsLeft());
    }

    private void Update()
    {
        
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.tag == "MainCamera")
        {
            // Smog hides while the camera is inside the circle and shows once it leaves.
            smog.SetActive(false);
        }

        if (col.tag == "Player")
        {
            GameObject player = col.gameObject;

            // Only the local player's own object takes damage, so each client damages just itself.
            if (!CheckIfPlayerIsMe(player))
                return;

            player.GetComponent<PlayerBase>().inStorm = false;
        }
    }
    private void OnTriggerExit(Collider col)
    {
        if (col.tag == "MainCamera")
        {
            smog.SetActive(true);
        }

        if (col.tag == "Player")
        {
            GameObject player = col.gameObject;

            if (!CheckIfPlayerIsMe(player))
                return;

            // Damage starts after 0.5s and repeats every second until OnTriggerEnter clears
            // inStorm; a loop left running from an earlier exit stops first.
            if (playerInStorm != null)
                StopCoroutine(playerInStorm);
            playerInStorm = StartCoroutine(PlayerInStorm(col.gameObject));
        }

    }

    //When someone is outside the storm, we constantly make them take damage over time
    private IEnumerator PlayerInStorm(GameObject player)
    {
        PlayerBase playerBase = player.GetComponent<PlayerBase>();
        playerBase.inStorm = true;


        yield return new WaitForSeconds(0.5f);

        while (playerBase.inStorm)
        {
            // damageRate rises by one after each shrink, so later storms hurt more.
            playerBase.DoDamage(damageRate);

            yield return new WaitForSeconds(1);
        }

        yield return null;
    }

    //Checks if this gameobject is ours
    private bool CheckIfPlayerIsMe(GameObject player)
    {
        PhotonView view = player.GetComponent<PhotonView>();
        if (view && !view.IsMine)
            return false;
        else
            return true;
    }

    //Shrinks the circle by half of it's previous size
    private void AdjustSize()
    {
        // Called once per finished shrink; advances the stage index and damage, then halves the
        // next target size.
        circleNum++;
        damageRate++;

        Debug.Log(circleSize);

        circleSize /= 2;
    }

    //Shrinks the circle
    private IEnumerator ShrinkCircleToPoints(Vector2 circlePoints)
    {
        // Shrinks that arrive together (buffered ones replayed on joining) run one after another.
        while (shrinking)
            yield return null;
        shrinking = true;

        float t = 0;

        Vector3 myStartScale = circle.localScale;
        Vector3 startPos = circle.position;

        // Stored before the lerp so the next random point is picked around this centre.
        lastPoints = circlePoints;
        // The circle is always placed at height -150; only x and z come from the point.
        Vector3 endPos = new Vector3(circlePoints.x, -150, circlePoints.y);

        if (circleTimeDisplay)
        {
            circleTimeDisplay.SetStormWaiting(false);

            if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
            {
                float nextCircleTime = 30;
                // Beyond stage four a fixed 30s is shown and the shrink itself lasts 60s.
                if (circleNum < 4)
                    nextCircleTime = stormTimes[circleNum + 1];

                float newWaitingTime = nextCircleTime + ((PhotonNetwork.IsConnected) ? (float)PhotonNetwork.Time : Time.unscaledTime);
                circleTimeDisplay.SetNextStormTime(newWaitingTime);
                PhotonDebugger.IncrementNumberOfMessages("circle");
                view.RPC("SetStormTime", RpcTarget.OthersBuffered, newWaitingTime);
            }
            else
            {
                float nextCircleTime = 30;
                if (circleNum < 4)
                    nextCircleTime = stormTimes[circleNum + 1];

                float newWaitingTime = nextCircleTime + ((PhotonNetwork.IsConnected) ? (float)PhotonNetwork.Time : Time.unscaledTime);
                circleTimeDisplay.SetNextStormTime(newWaitingTime);
            }
                
        }

        while (t < 1)
        {
            if (circleNum < 4)
                t += Time.deltaTime / stormTimes[circleNum + 1];
            else
                t += Time.deltaTime / 60;

            circle.localScale = Vector3.Lerp(myStartScale, new Vector3(circleSize, 100, circleSize), t);
            circle.position = Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }

        if (circleTimeDisplay)
        {
            circleTimeDisplay.SetStormWaiting(true);
        }

        // Only after the lerp finishes, so circleSize stays the target throughout the shrink.
        AdjustSize();
        shrinking = false;
    }

    //Shrinks the circle through each of the timed storm stages, then keeps shrinking it
    private IEnumerator ShrinkCircle()
    {
        // Runs the timed stages while circleNum is 0 to 3, then hands off to the endless
        // shrinking.
        while (circleNum <= 3)
        {
            //the master client decides when and where the circle shrinks and syncs it with everyone else
            if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient && view)
            {
                PhotonDebugger.IncrementNumberOfMessages("circle");
                view.RPC("SetStormTime", RpcTarget.OthersBuffered, (float)PhotonNetwork.Time + stormTimes[circleNum]);
                if (circleTimeDisplay)
                    circleTimeDisplay.SetNextStormTime((float)PhotonNetwork.Time + stormTimes[circleNum]);
                yield return new WaitForSecondsRealtime(stormTimes[circleNum]);

                Vector2 circlePoints = circle.localScale.x > 1200 ? Random.insideUnitCircle * 281.8f : Random.insideUnitCircle * (circle.localScale.x / 2 - (circleSize / 2)) + lastPoints;
                PhotonDebugger.IncrementNumberOfMessages("circle");
                view.RPC("StartCircleShrinkToPoints", RpcTarget.OthersBuffered, circlePoints);
                yield return StartCoroutine(ShrinkCircleToPoints(circlePoints));
            }
            else if (!PhotonNetwork.IsConnected)
            {
                yield return null;

                if (circleTimeDisplay)
                    circleTimeDisplay.SetNextStormTime(Time.unscaledTime + stormTimes[circleNum]);
                yield return new WaitForSecondsRealtime(stormTimes[circleNum]);

                Vector2 circlePoints = circle.localScale.x > 1200 ? Random.insideUnitCircle * 281.8f : Random.insideUnitCircle * (circle.localScale.x / 2 - (circleSize / 2)) + lastPoints;
                yield return StartCoroutine(ShrinkCircleToPoints(circlePoints));
            }
            else
            {
                yield return new WaitForSecondsRealtime(3);
            }
        }

        StartCoroutine(ShrinkCircleUntilNothingIsLeft());
    }

    //Makes it so the circle will shrink as small as it can until it can't shrink anymore
    private IEnumerator ShrinkCircleUntilNothingIsLeft()
    {
        // Keeps halving at the stage-3 interval until the scale falls to 0.01 or below.
        while (circle.localScale.x > 0.01f)
        {
            //wait until next time, then gets points to go to
            if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient && view)
            {
                PhotonDebugger.IncrementNumberOfMessages("circle");
                view.RPC("SetStormTime", RpcTarget.OthersBuffered, (float)PhotonNetwork.Time + stormTimes[3]);
                if (circleTimeDisplay)
                    circleTimeDisplay.SetNextStormTime((float)PhotonNetwork.Time + stormTimes[3]);
                yield return new WaitForSecondsRealtime(stormTimes[3]);

                Vector2 circlePoints = circle.localScale.x > 1200 ? Random.insideUnitCircle * 281.8f : Random.insideUnitCircle * (circle.localScale.x / 2 - (circleSize / 2)) + lastPoints;
                PhotonDebugger.IncrementNumberOfMessages("circle");
                view.RPC("StartCircleShrinkToPoints", RpcTarget.OthersBuffered, circlePoints);
                yield return StartCoroutine(ShrinkCircleToPoints(circlePoints));
            }
            else if (!PhotonNetwork.IsConnected)
            {
                yield return null;

                if (circleTimeDisplay)
                    circleTimeDisplay.SetNextStormTime(Time.unscaledTime + stormTimes[3]);
                yield return new WaitForSecondsRealtime(stormTimes[3]);

                Vector2 circlePoints = circle.localScale.x > 1200 ? Random.insideUnitCircle * 281.8f : Random.insideUnitCircle * (circle.localScale.x / 2 - (circleSize / 2)) + lastPoints;
                yield return StartCoroutine(ShrinkCircleToPoints(circlePoints));
            }
            else
            {
                // Non-master clients only poll here; their circle moves through the
                // StartCircleShrinkToPoints RPC.
                yield return new WaitForSecondsRealtime(3);
            }
        }
    }

    [PunRPC]
    public void SetStormTime(float currentStormTime)
    {
        if (circleTimeDisplay)
        {
            circleTimeDisplay.SetNextStormTime(currentStormTime);
        }
    }

    [PunRPC]
    public void StartCircleShrinkToPoints(Vector2 circlePoints)
    {
        // Received on non-master clients so every circle follows the master's points.
        StartCoroutine(ShrinkCircleToPoints(circlePoints));
    }
}
