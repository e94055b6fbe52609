/*
 * Runs the minimap and the full-screen map. Each frame the minimap camera and the player marker
 * follow a locally owned Player-tagged object in X and Z while keeping their own heights, and M
 * toggles the big map except in the Launcher scene. While the big map is open, the cursor is freed
 * and a left click on it raycasts from bigCam to set a drop pin. The pin accessors report that
 * pin, and the open and close methods drive the map for choosing a drop location.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;
using System.Linq;

public class MapScript : MonoBehaviour
{
	public GameObject miniUI;
	public GameObject bigUI;
	/// <summary>
	/// This field is static, so all MapScript instances share one open or closed state.
	/// </summary>
	public static bool toggleMap = false;

	public Transform followTarget;
	public Transform marker;
	public Transform pin;
	public RenderTexture miniMap;
	public RenderTexture bigMap;

	public Camera miniCam;
	public Camera bigCam;

	Vector3 markerRot;
	Vector3 markerPos;
	Vector3 mapPos;

	Vector3 pinWorldPosition;
	Vector3 pinCanvasPosition;
	bool pinPlaced = false;

	private void Awake()
	{
		mapPos = transform.position;
		pinPlaced = false;
		if (marker)
		{
			// On GameIsland the marker stays hidden until CloseMapForPlayerToChooseLocationForDrop
			// shows it again.
			if (SceneManager.GetActiveScene().name == "GameIsland")
			{
				marker.gameObject.SetActive(false);
			}
		}
	}

	void Update()
	{
		HandleBigMapPin();
		if (toggleMap)
		{
			Cursor.visible = true;
			Cursor.lockState = CursorLockMode.None;
		}
		if (toggleMap && pinPlaced)
		{
			// The pin UI is drawn at the screen position of the click and is not projected again
			// from the world point.
			pin.position = pinCanvasPosition;
			pin.gameObject.SetActive(true);
		}
		else if (pin)
		{
			pin.gameObject.SetActive(false);
		}

		if (!followTarget)
		{
			GetFollowTarget();
		}
		else
		{
			mapPos = new Vector3(followTarget.position.x, miniCam.transform.position.y, followTarget.position.z);

			markerPos = new Vector3(followTarget.position.x, marker.position.y, followTarget.position.z);
			// An X angle of 90 lays the marker flat for the top-down camera, and Y copies the
			// target's heading.
			markerRot = new Vector3(90, followTarget.eulerAngles.y, 0);

			if (Input.GetKeyDown(KeyCode.M) && SceneManager.GetActiveScene().name != "Launcher")
			{
				AdjustMaps(!toggleMap);
			}

			marker.position = markerPos;
			marker.eulerAngles = markerRot;

			miniCam.transform.position = mapPos;
		}
	}

	private void HandleBigMapPin()
	{
		if (toggleMap)
		{
			RectTransform bigMapRectTransform = bigUI.GetComponent<RectTransform>();

			Vector3 mousePos = bigMapRectTransform.InverseTransformPoint(Input.mousePosition);

			Vector2 pos = mousePos;
			if (bigMapRectTransform.rect.Contains(pos))
			{
				if (Input.GetMouseButtonDown(0))
				{
					// Assumes a centred pivot, so local x runs from -w/2 to w/2. Dividing by half
					// the width gives -1..1, and (+1)/2 maps that to viewport 0..1. For example, x
					// = 0 gives 0.5 and x = w/4 gives 0.75.
					Vector2 newPos = new Vector2(
						((pos.x / (bigMapRectTransform.rect.width / 2)) + 1) / 2,
						((pos.y / (bigMapRectTransform.rect.height / 2)) + 1) / 2);

					Ray ray = bigCam.ViewportPointToRay(newPos);
					RaycastHit hit = new RaycastHit();
					if (Physics.Raycast(ray, out hit))
					{
						pinWorldPosition = hit.point;
						pinCanvasPosition = Input.mousePosition;
						pinPlaced = true;
					}
				}
				// A right click inside the big map removes the pin.
				if (Input.GetMouseButtonDown(1))
				{
					pinPlaced = false;
				}
			}
		}
	}

	private void AdjustMaps(bool fullMap)
	{
		bigUI.SetActive(fullMap);
		bigCam.gameObject.SetActive(fullMap);
		toggleMap = fullMap;
	}

	void GetFollowTarget()
	{
		GameObject[] playerList = GameObject.FindGameObjectsWithTag("Player");

		for (int i = 0; i < playerList.Length; i++)
		{
			PhotonView view = playerList[i].GetComponent<PhotonView>();
			// Remote players are skipped only while connected, so offline every tagged object
			// qualifies. The loop does not break, so the last match becomes the target.
			if (view && !view.IsMine && PhotonNetwork.IsConnected)
			{
				continue;
			}
			followTarget = playerList[i].transform;
		}
	}

	public bool HasPinBeenPlaced()
	{
		return pinPlaced;
	}

	public Vector3 GetWorldPositionOfPin()
	{
		return pinWorldPosition;
	}

	public void OpenMapForPlayerToChooseLocationForDrop()
	{
		AdjustMaps(true);
	}

	public void CloseMapForPlayerToChooseLocationForDrop()
	{
		AdjustMaps(false);
		marker.gameObject.SetActive(true);
	}
}
