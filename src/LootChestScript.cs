using Photon.Pun;
using UnityEngine;

/// <summary>
/// A loot chest. The local player opens it with E inside its trigger; it opens once and lets out a
/// random wand and a random potion. In a room every client is told through GameGenerator's view,
/// and the master makes the items for all.
/// </summary>
public class LootChestScript : MonoBehaviour
{
    public int chestIndex;

    private bool opened = false;
    private GameGenerator gameGenerator;

    void Start()
    {
        gameGenerator = FindObjectOfType<GameGenerator>();
    }

    private void OnTriggerStay(Collider col)
    {
        if (col.gameObject.tag == "Player")
        {
            if (col.gameObject.GetPhotonView() && !col.gameObject.GetPhotonView().IsMine && PhotonNetwork.IsConnected)
                return;

            if (Input.GetKeyDown(KeyCode.E) && !opened)
            {
                if (PhotonNetwork.InRoom)
                {
                    PhotonDebugger.IncrementNumberOfMessages("open chest");
                    gameGenerator.gameObject.GetPhotonView().RPC("ChestOpened", RpcTarget.AllBuffered, chestIndex);
                }
                else
                    ReleaseTheItems();
            }
        }
    }

    public void ReleaseTheItems()
    {
        if (opened)
            return;
        opened = true;

        // Offline this client makes the items; in a room only the master does, for everyone.
        if (PhotonNetwork.InRoom && !PhotonNetwork.IsMasterClient)
            return;

        GameObject wand = SpawnItem(gameGenerator.generator.wands[Random.Range(0, gameGenerator.generator.wands.Count)], "Wands/", 0);
        GameObject potion = SpawnItem(gameGenerator.potions[Random.Range(0, gameGenerator.potions.Count)], "Potions/", 1);

        if (PhotonNetwork.InRoom)
        {
            PhotonDebugger.IncrementNumberOfMessages("chest items");
            gameGenerator.gameObject.GetPhotonView().RPC("ForceItemsOutOfChest", RpcTarget.AllBuffered, chestIndex, new int[] { wand.GetPhotonView().ViewID, potion.GetPhotonView().ViewID });
        }
        else
        {
            PushOut(wand, 0);
            PushOut(potion, 1);
        }
    }

    public void ForceItemsOutOfChest(int[] viewIDs)
    {
        for (int i = 0; i < viewIDs.Length; i++)
            PushOut(PhotonView.Find(viewIDs[i]).gameObject, i);
    }

    /// <summary>
    /// The way item i leaves the chest: out of its front, the first 30 degrees to one side, the
    /// next 30 to the other.
    /// </summary>
    private Vector3 OutOfChest(int i)
    {
        return Quaternion.Euler(0, 60 * i - 30, 0) * transform.forward;
    }

    /// <summary>
    /// Makes item i a unit up and a unit out on its way, so the two never start inside each other.
    /// In a room the prefab is made from Resources under folder + its name (the wands live in
    /// Resources/Wands, the potions in Resources/Potions).
    /// </summary>
    private GameObject SpawnItem(GameObject prefab, string folder, int i)
    {
        Vector3 position = transform.position + Vector3.up + OutOfChest(i);
        if (PhotonNetwork.InRoom)
            return PhotonNetwork.Instantiate(folder + prefab.name, position, Quaternion.identity);
        return Instantiate(prefab, position, Quaternion.identity);
    }

    private void PushOut(GameObject item, int i)
    {
        item.GetComponent<ItemScript>().AddForceToItem(300f, OutOfChest(i) + Vector3.up);
    }
}
