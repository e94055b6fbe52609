/*
 * Applies a projectile's damage when it enters a trigger. A hit player is damaged by the client
 * owning that player, which reports the hit by RPC. A hit building block is damaged by the
 * shooter's own client. Each ID is stored as the object's name so the static helpers can look
 * projectiles up and hand out unused IDs.
 */
using Photon.Pun;

using UnityEngine;

public class Projectile : MonoBehaviour {

    float damage;
    /// <summary>
    /// PhotonView ID of the shooter, used to ignore hits on the shooter and to credit the damage.
    /// </summary>
    int OwnerViewID;

    int projectileID;

    // Use this for initialization
    void Start() {

    }



    void OnTriggerEnter(Collider collider) {

        GameObject hitObject = collider.gameObject;
        if (hitObject.tag == "Player") {
            PhotonView photonView = hitObject.GetComponent<PhotonView>();
            if (!photonView) {

                return;
            }
            if (photonView.ViewID == OwnerViewID) {
                return;
            }
            // Only the client owning the hit player applies the damage.
            if (photonView && !photonView.IsMine) {
                return;
            }

            PlayerBase playerBase = hitObject.GetComponent<PlayerBase>();

            PhotonView shooterView = PhotonView.Find(OwnerViewID);
            // The shooter is credited when their view still exists; DoDamage's result says whether
            // the hit killed the player.
            bool dead = playerBase.DoDamage(damage, shooterView ? shooterView.GetComponent<PlayerBase>() : null);

            PhotonDebugger.IncrementNumberOfMessages("projectile hit");
            playerBase.photonView.RPC("ProjectileHit", RpcTarget.AllBufferedViaServer, projectileID, photonView.ViewID, OwnerViewID, dead);
            playerBase.ProjectileHit(projectileID, photonView.ViewID, OwnerViewID, dead);
        }
        else if (hitObject.tag == "Building") {

            // Takes the first player this client owns: building damage goes ahead if that player
            // fired the projectile and stops otherwise; with no owned player found, it goes ahead.
            GameObject[] myPlayerList = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject player in myPlayerList) {
                PhotonView photonView = player.GetComponent<PhotonView>();
                if (!photonView || !photonView.IsMine) {
                    continue;
                }
                if (photonView.ViewID == OwnerViewID) {
                    break;
                }
                return;
            }


            GameObject buildObject = GameObject.FindGameObjectWithTag("Build Manager");
            if (!buildObject) {
                Debug.LogError("No Build Manager Found");
                return;
            }

            Build buildScript = buildObject.GetComponent<Build>();

            BlockHealth blockHealth = hitObject.transform.parent.parent.gameObject.GetComponent<BlockHealth>();

            // The damage is queued by grid index on the Build manager and applied to the block
            // here, then the projectile is removed.
            buildScript.AddHealthUpdate(blockHealth.gridNode.index, damage);
            blockHealth.SetHealth(damage);
            Destroy(this.gameObject);
        }
    }

    public void SetDamage(float _damage) {
        damage = _damage;
    }
    public void SetProjectileID(int _projectileID) {
        projectileID = _projectileID;
        // The name is the lookup key for GetProjectile and GetNextAvailableProjectileID.
        gameObject.name = projectileID.ToString();
    }

    public void SetOwnerViewID(int _ownerViewID) {
        OwnerViewID = _ownerViewID;
    }

    public static Projectile GetProjectile(int projectileID) {
        GameObject[] projectiles = GameObject.FindGameObjectsWithTag("Projectile");
        int i;
        for (i = 0; i < projectiles.Length; i++) {
            if (projectiles[i].name == projectileID.ToString()) {
                return projectiles[i].GetComponent<Projectile>();
            }
        }
        return null;
    }

    /// <summary>
    /// Offline this is always 1. Online each actor has its own block: actor 2 searches 501 to 999
    /// and returns the lowest number no live projectile is named with, or -1 when all are taken.
    /// </summary>
    public static int GetNextAvailableProjectileID() {
        int localPlayerID = PhotonNetwork.LocalPlayer.ActorNumber;
        if (!PhotonNetwork.IsConnected) {
            return 1;
        }

        GameObject[] projectiles = GameObject.FindGameObjectsWithTag("Projectile");

        for (int i = (localPlayerID - 1) * 500 + 1; i < (localPlayerID - 1) * 500 + 500; i++) {
            bool projectileIDFound = false;
            for (int j = 0; j < projectiles.Length; j++) {
                if (projectiles[j].name == i.ToString()) {
                    projectileIDFound = true;
                    break;
                }
            }
            if (!projectileIDFound) {
                return i;
            }
        }

        Debug.Log("Ran Out of Projectile IDs for this player");
        return -1;
    }


}
