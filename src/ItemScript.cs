using Photon.Pun;
using UnityEngine;

/// <summary>
/// Base of the items a player can pick up (wands, potions). A held item rides in its owner's hand,
/// out of physics; a dropped one lies in the world and can be picked up through its sphere
/// trigger.
/// </summary>
public class ItemScript : MonoBehaviourPun {
    [HideInInspector] public bool isActive = false;     // In the owner's hand right now
    [HideInInspector] public bool pickedUp = false;     // In someone's inventory
    [HideInInspector] public GameObject myOwner;
    [HideInInspector] public PlayerBase playerBase;     // The owner's PlayerBase
    [HideInInspector] public bool stackable = false;
    [HideInInspector] public int stackNumber;

    private Rigidbody rb;
    private Collider[] colliders;

    /// <summary>
    /// Only looks up components, so the subclasses can call it again from Start.
    /// </summary>
    protected void Awake() {
        rb = GetComponent<Rigidbody>();
        colliders = GetComponents<Collider>();
    }

    protected void Update() {
        // A held item moves with its owner, so it is kept out of physics; once dropped it falls
        // and collides again.
        rb.isKinematic = pickedUp;
        rb.useGravity = !pickedUp;
        foreach (Collider col in colliders)
            col.enabled = !pickedUp;
    }

    protected void OnDrawGizmosSelected() {
        // The pickup radius.
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, GetComponent<SphereCollider>().radius);
    }

    public void EnableSphereCollider() {
        GetComponent<SphereCollider>().enabled = true;
    }

    public void AddForceToItem(float force, Vector3 direction) {
        rb.AddForce(direction * force);
    }

    [PunRPC]
    public void DropItem(int ownerActor, int itemViewID, float force, Vector3 direction) {
        DropFromRemotePlayer(ownerActor, itemViewID, force, direction);
    }

    [PunRPC]
    public void DropItemStack(int ownerActor, int itemViewID, float force, Vector3 direction, int stackNumber) {
        ItemScript item = DropFromRemotePlayer(ownerActor, itemViewID, force, direction);
        if (item)
            item.stackNumber = stackNumber;
    }

    /// <summary>
    /// The owner's own client has dropped the item already, so only another client's copy of the
    /// owner drops it here. Returns the dropped item, or null when nothing was dropped (no item for
    /// -1).
    /// </summary>
    private ItemScript DropFromRemotePlayer(int ownerActor, int itemViewID, float force, Vector3 direction) {
        if (itemViewID == -1)
            return null;

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in players) {
            PlayerBase owner = player.GetComponent<PlayerBase>();
            if (owner.photonView.Owner.ActorNumber == ownerActor && !owner.photonView.IsMine) {
                GameObject item = PhotonView.Find(itemViewID).gameObject;
                owner.DropItem(item, force, direction);
                return item.GetComponent<ItemScript>();
            }
        }
        return null;
    }
}
