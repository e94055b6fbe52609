using UnityEngine;

public class PopUpPrompt : MonoBehaviour {
    //this number corresponds to the specific text index of the tooltip
    public int tootNum;
    public TutorialIsland island;

    private void Awake() {
        island = FindObjectOfType<TutorialIsland>();
    }

    private void OnTriggerEnter(Collider col) {
        if(col.tag == "Player") {
            // On enter, passes tooltip index tootNum. On exit, passes -1 instead of an index.
            island.ActivateText(tootNum);
        }
    }

    private void OnTriggerExit(Collider col) {
        if (col.tag == "Player") {
            island.ActivateText(-1);
        }
    }
}
