/*
 * Shows a loading screen until every player in the Photon room reports READY, or skips the wait
 * when not in a room. It then marks the room's scene as ready, hides the screen and opens the map
 * so the local player can place a drop pin. After a 20-second real-time window, it spawns a llama
 * and the local player, at the pin or at a random ground point, and closes the map; spawningPlayer
 * is true during that window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class StartMatch : MonoBehaviour {

	public GameObject playerPrefab;
	public GameObject llamaPrefab;
	public GameObject[] wandPrefabs;
	public GameObject chestPrefab;
	MapScript mapScript;
	
	public bool spawningPlayer;

	public GameObject StaticLoadingScreen;

	//Wands
	public int minWands = 100;
	public int maxWands = 150;

	// Use this for initialization
	void Awake () {
		StaticLoadingScreen.SetActive (true);
		mapScript = FindObjectOfType<MapScript> ();
	}
	void Start () {
		StartCoroutine (FinishLoadingThenStart ());
	}


	IEnumerator FinishLoadingThenStart () {
		// Offline there is no room to wait for: the match starts at once.
		if (PhotonNetwork.InRoom) {
			foreach (KeyValuePair<int, Player> entry in PhotonNetwork.CurrentRoom.Players)
			{
				// A missing or false READY flag starts a fresh run of this coroutine after one
				// second, so all players are checked again from the first.
				if (entry.Value.CustomProperties ["READY"] == null || !(bool)entry.Value.CustomProperties ["READY"]) {
					yield return new WaitForSeconds (1f);
					StartCoroutine (FinishLoadingThenStart ());
					yield break;
				}
			}

			// Sets SCENE_IS_READY in the room's existing property table, whether or not another
			// client has set it already.
			ExitGames.Client.Photon.Hashtable hash = PhotonNetwork.CurrentRoom.CustomProperties;
			hash ["SCENE_IS_READY"] = true;

			PhotonNetwork.CurrentRoom.SetCustomProperties (hash);
		}
		StaticLoadingScreen.SetActive (false);
		mapScript.OpenMapForPlayerToChooseLocationForDrop ();
		StartCoroutine (SpawnPlayers ());
		yield return null;
	}

	IEnumerator SpawnPlayers () {
		spawningPlayer = true;
		yield return new WaitForSecondsRealtime (20);
		GameGenerator.SetRandomToOldSeed ();
		SpawnLlama ();
		// The llama uses GameGenerator's old seed, but the player's random point uses a
		// clock-based seed, so it varies between runs; the old seed is restored afterwards.
		Random.InitState (System.DateTime.Now.Millisecond + (int)(Time.unscaledTime * 1000f));
		if (!mapScript.HasPinBeenPlaced ()) {
			SpawnLocalPlayerRandomly ();
		} else {
			SpawnLocalPlayer (mapScript.GetWorldPositionOfPin ());
		}
		GameGenerator.SetRandomToOldSeed ();
		mapScript.CloseMapForPlayerToChooseLocationForDrop ();

		spawningPlayer = false;
	}

	void SpawnLlama () {
		Vector3 spawnPoint = GetRandomSpawnPoint ();
		spawnPoint.y += 4;
		if (llamaPrefab) {
			Instantiate (llamaPrefab, spawnPoint, Quaternion.identity); 
		}
	}

	void SpawnLocalPlayer (Vector3 spawnPoint) {
		// The player starts 150 units above the chosen point.
		spawnPoint.y += 150;
		if (PhotonNetwork.IsConnected) {
			PhotonNetwork.Instantiate ("player", spawnPoint, Quaternion.identity);
		} else {
			Instantiate (playerPrefab, spawnPoint, Quaternion.identity); // prefab fallback, for when you want to run/test without being connected
		}
	}

	void SpawnLocalPlayerRandomly () {
		SpawnLocalPlayer (GetRandomSpawnPoint ());
	}

	void SpawnLocalPlayerAtPosition (Vector2 mapPoint) {
		SpawnLocalPlayer (GetSpawnPointFromMapPoint (mapPoint));
	}

	Vector3 GetRandomSpawnPoint () {
		// The integer Range gives x and z from -500 to 499, and the ray is cast down from height
		// 300; with no hit, y stays at 300.
		Vector3 spawnPoint = new Vector3 (Random.Range (-500, 500), 300, Random.Range (-500, 500));
		Ray ray = new Ray (spawnPoint, Vector3.down); 
		RaycastHit hitInfo = new RaycastHit ();
		if (Physics.Raycast (ray, out hitInfo)) { 
			spawnPoint.y = hitInfo.point.y;
		}
		return spawnPoint;
	}

	Vector3 GetSpawnPointFromMapPoint (Vector2 mapPoint) {
		// The implicit conversion keeps the map point's x and y and sets z to zero.
		return mapPoint;
	}
}
