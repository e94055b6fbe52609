/*
 * Shows one tutorial prompt at a time, together with the UI panel that belongs to it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialIsland : MonoBehaviour {

	public GameObject barsUI;
	public GameObject mapUI;
	public GameObject inventoryUI;
	public List<GameObject> prompts;

	public void ActivateText (int prompt) {
		for (int i = 0; i < prompts.Count; i++) {
			bool b = i == prompt ? true : false;
			prompts [i].SetActive (b);
		}

		// Prompt 1 shows the bars, 2 shows the map, and 3 or 4 show the inventory; any other value
		// hides all three, and an index outside the list also hides every prompt.
		if (prompt == 1) {
			barsUI.SetActive (true);
			mapUI.SetActive (false);
			inventoryUI.SetActive (false);
		} else if (prompt == 2) {
			barsUI.SetActive (false);
			mapUI.SetActive (true);
			inventoryUI.SetActive (false);
		} else if (prompt == 3 || prompt == 4) {
			barsUI.SetActive (false);
			mapUI.SetActive (false);
			inventoryUI.SetActive (true);
		} else {
			barsUI.SetActive (false);
			mapUI.SetActive (false);
			inventoryUI.SetActive (false);
		}
	}
}
