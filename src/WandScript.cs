/*
 * Turns a wand lying in the scene into a player's held item. Trigger callbacks show it in that
 * player's item UI, and on the E key attach it to the right hand, drop the item held before and
 * tell other clients through buffered RPCs, so they run InitializeWand for the same player. While
 * held, Update keeps pointing the player's active wand and spell spawn point at this wand. In the
 * editor, OnValidate derives icon color, damage range, spell count, speeds and aura colors from
 * rarity, type and the child particle systems.
 */
using UnityEngine;
using Photon.Pun;

public class WandScript : ItemScript {
    /// <summary>
    ///     Related to magic behavior
    /// </summary>
    [HideInInspector]
    public GameObject wandPrefab;
    /// <summary>
    /// Stats that OnValidate recomputes whenever an inspector value changes.
    /// </summary>
    public Wand wand;
    [HideInInspector]
    public Transform magicOrigin;

    // to cache number of auras (the likely thing to change as the class progresses)
    [HideInInspector]
    public int auraCount = 1;

    // Start is called before the first frame update
    void Start() {
        Awake();
        // All children stay inactive until InitializeWand turns them on at pickup.
        HideParticleEffects();
    }

    // Update is called once per frame
    void Update() {
        base.Update();
        if (isActive) {
            // Re-applied every frame while isActive, so these PlayerBase fields point back at this
            // wand each frame.
            UpdateActiveWand();
        }
    }

    /// <summary>
    ///     UI
    /// </summary>
    private void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player") {
            // When online, a remote player's copy is ignored so only the local player's UI reacts;
            // a player without a PhotonView, or any player while offline, passes.
            if (col.gameObject.GetPhotonView() && !col.gameObject.GetPhotonView().IsMine && PhotonNetwork.IsConnected)
                return;

            // Offers this wand in the item UI; pressing E in OnTriggerStay then picks it up.
            col.gameObject.GetComponent<PlayerBase>().itemUI.AssignUIWand(this);
        }
    }

    private void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();
    }

    // button (can be keyboard) activated behavior
    private void OnTriggerStay(Collider col) {
        if (col.gameObject.tag == "Player") {
            if (col.gameObject.GetPhotonView() && !col.gameObject.GetPhotonView().IsMine && PhotonNetwork.IsConnected)
                return;

            if (Input.GetKeyDown(KeyCode.E)) {
                // Clears the prompt only if it still shows this wand, leaving another item's
                // prompt alone.
                if (col.gameObject.GetComponent<PlayerBase>().itemUI.displayObj == this.gameObject) {
                    col.gameObject.GetComponent<PlayerBase>().itemUI.displayObj = null;
                }

                // Attaches locally first; other clients repeat the same step through the
                // PickUpWand RPC below.
                InitializeWand(col.gameObject);
                ItemDisplays.itemDisplay.AssignItem(wandPrefab, this.gameObject.GetComponent<MeshRenderer>().material, this);

                if (base.photonView && PhotonNetwork.IsConnected) {
                    PhotonDebugger.IncrementNumberOfMessages("pickup wand");
                    // OthersBuffered also replays the pickup to clients that join later; the
                    // receiver uses the actor number to find the player and the ViewID to match
                    // this wand.
                    base.photonView.RPC("PickUpWand", RpcTarget.OthersBuffered, col.gameObject.GetComponent<PlayerBase>().photonView.Owner.ActorNumber, base.photonView.ViewID);
                }
            }
        }
    }

    private void OnTriggerExit(Collider col) {
        if (col.gameObject.tag == "Player") {
            if (col.gameObject.GetPhotonView() && !col.gameObject.GetPhotonView().IsMine && PhotonNetwork.IsConnected)
                return;

            // Leaving the trigger hides the prompt, but only when it belongs to this wand.
            if (col.gameObject.GetComponent<PlayerBase>().itemUI.displayObj == this.gameObject) {
                col.gameObject.GetComponent<PlayerBase>().itemUI.displayObj = null;
            }
        }
    }

    /// <param name="player"> Sets starting data based on the player's inventory </param>
    private void InitializeWand(GameObject player) {
        // Shared by local pickup and the PickUpWand RPC, so every client attaches the wand the
        // same way.
        myOwner = player;
        playerBase = myOwner.GetComponent<PlayerBase>();

        pickedUp = true;
        isActive = true;
        // Switched off once held; nothing here turns it back on.
        this.gameObject.GetComponent<SphereCollider>().enabled = false;

        this.transform.parent = playerBase.rightHand;
        this.transform.localPosition = Vector3.zero;
        this.transform.localScale = Vector3.one;
        // Resets the local transform so the wand sits at the hand's origin at unit scale, turned
        // -90 degrees about X relative to the hand.
        this.transform.localEulerAngles = new Vector3(-90, 0, 0);

        playerBase.activeWandObj = this.gameObject;
        playerBase.spawnPoint = magicOrigin;
        TurnOnParticleEffects();

        // The item held before is dropped with 0 and a zero vector before the wand replaces it;
        // other clients get a buffered DropItem RPC carrying -1 when that item has no PhotonView.
        if (playerBase.activeItem != null) {
            if (base.photonView && PhotonNetwork.IsConnected) {
                PhotonDebugger.IncrementNumberOfMessages("drop wand");
                base.photonView.RPC("DropItem", RpcTarget.OthersBuffered, playerBase.photonView.Owner.ActorNumber, (playerBase.activeItem.GetPhotonView() ? playerBase.activeItem.GetPhotonView().ViewID : -1), 0f, Vector3.zero);
            }

            playerBase.DropItem(playerBase.activeItem, 0, Vector3.zero);
        }

        // adds it to player's inventory to be loaded into inventory properly later (e.g. like when switched dynamically etc.)
        if (playerBase.photonView && !playerBase.photonView.IsMine && PhotonNetwork.IsConnected)
            playerBase.inventory.Add(this.gameObject);
        else
            playerBase.inventory[playerBase.activeItemNum] = this.gameObject;

        playerBase.activeItem = this.gameObject;
    }

    private void UpdateActiveWand() {
        playerBase.activeWandObj = this.gameObject;
        playerBase.spawnPoint = magicOrigin;
    }

    /// <summary>
    /// Auras/Particle Effects
    /// </summary>
    private void TurnOnParticleEffects() {
        // Turns on every child, not only the aura particle systems.
        for (int i = 0; i < this.transform.childCount; i++)
            this.transform.GetChild(i).gameObject.SetActive(true);
    }

    public void HideParticleEffects() {
        for (int i = 0; i < this.transform.childCount; i++)
            this.transform.GetChild(i).gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity calls this in the editor when the script loads or an inspector value changes;
    /// auraCount follows the child count, so adding or removing children changes how many auras
    /// SetAuras colors.
    /// </summary>
    private void OnValidate() {
        auraCount = this.transform.childCount;
        SetAuras(auraCount);

        // Damage runs from 2 to 20 times the rarity's rank, e.g. Unique, the third, gets 6 to 60;
        // any value past Super falls into the last branch, Extraordinary's 10 to 100.
        if (wand.rarity == Rarity.Basic) {
            wand.iconColor = new Color(0.541f, 0.565f, 0.58f, 1f);
            wand.baseDamage = 2;
            wand.maxDamage = 20;
        } else if (wand.rarity == Rarity.Normal) {
            wand.iconColor = new Color(0.314f, 0.62f, 0.008f, 1f);
            wand.baseDamage = 4;
            wand.maxDamage = 40;
        } else if (wand.rarity == Rarity.Unique) {
            wand.iconColor = new Color(0, 0.576f, 0.725f, 1f);
            wand.baseDamage = 6;
            wand.maxDamage = 60;
        } else if (wand.rarity == Rarity.Super) {
            wand.iconColor = new Color(0.675f, 0.306f, 0.831f, 1f);
            wand.baseDamage = 8;
            wand.maxDamage = 80;
        } else {
            wand.iconColor = new Color(0.855f, 0.518f, 0.239f, 1f);
            wand.baseDamage = 10;
            wand.maxDamage = 100;
        }

        // Scatter gives 15, Burst 3, and every other type 1.
        if (wand.type == WandType.Scatter)
            wand.spellNum = 15;
        else if (wand.type == WandType.Burst)
            wand.spellNum = 3;
        else
            wand.spellNum = 1;

        // Clamps the edited damage into that range: for Normal, 4 to 40, a value of 2 becomes 4
        // and 55 becomes 40.
        if (wand.damage < wand.baseDamage)
            wand.damage = wand.baseDamage;
        else if (wand.damage > wand.maxDamage)
            wand.damage = wand.maxDamage;

        // Overwrites spellSpeed from the table for each defined rarity and type pair, so it never
        // keeps an edited value.
        SetSpellSpeed();
    }

    /// <summary>
    /// Scatter has a fixed speed (all four equal). Orb starts at its max with a lower min. Burst
    /// and Beam start at their min with a higher max, e.g. Normal Beam runs 37.5 to 62.5.
    /// </summary>
    private void SetSpellSpeed() {
        // Worked case: a Super Orb gets base, spellSpeed and max of 50 with min 35, while a Super
        // Burst starts at 50 and can rise to 65.
        if (wand.rarity == Rarity.Basic) {
            // Scatter speed rises only in steps across rarities: 20, 20, 25, 25, 30.
            if (wand.type == WandType.Scatter)
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = wand.minSpeed = 20;
            else if (wand.type == WandType.Orb) {
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = 25;
                wand.minSpeed = 20;
            } else if (wand.type == WandType.Burst) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 25;
                wand.maxSpeed = 35;
            } else if (wand.type == WandType.Beam) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 30;
                wand.maxSpeed = 50;
            }
        } else if (wand.rarity == Rarity.Normal) {
            if (wand.type == WandType.Scatter)
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = wand.minSpeed = 20;
            else if (wand.type == WandType.Orb) {
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = 30;
                wand.minSpeed = 20;
            } else if (wand.type == WandType.Burst) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 30;
                wand.maxSpeed = 40;
            } else if (wand.type == WandType.Beam) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 37.5f;
                wand.maxSpeed = 62.5f;
            }
        } else if (wand.rarity == Rarity.Unique) {
            if (wand.type == WandType.Scatter)
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = wand.minSpeed = 25;
            else if (wand.type == WandType.Orb) {
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = 40;
                wand.minSpeed = 30;
            } else if (wand.type == WandType.Burst) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 40;
                wand.maxSpeed = 50;
            } else if (wand.type == WandType.Beam) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 50;
                wand.maxSpeed = 75;
            }
        } else if (wand.rarity == Rarity.Super) {
            if (wand.type == WandType.Scatter)
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = wand.minSpeed = 25;
            else if (wand.type == WandType.Orb) {
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = 50;
                wand.minSpeed = 35;
            } else if (wand.type == WandType.Burst) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 50;
                wand.maxSpeed = 65;
            } else if (wand.type == WandType.Beam) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 62.5f;
                wand.maxSpeed = 87.5f;
            }
        } else if (wand.rarity == Rarity.Extraordinary) {
            if (wand.type == WandType.Scatter)
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = wand.minSpeed = 30;
            else if (wand.type == WandType.Orb) {
                wand.baseSpeed = wand.spellSpeed = wand.maxSpeed = 60;
                wand.minSpeed = 40;
            } else if (wand.type == WandType.Burst) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 60;
                wand.maxSpeed = 80;
            } else if (wand.type == WandType.Beam) {
                wand.baseSpeed = wand.spellSpeed = wand.minSpeed = 75;
                wand.maxSpeed = 100;
            }
        }
    }

    /// <summary>
    /// Requires the first child to carry a ParticleSystem, which also becomes magicOrigin, and
    /// children 1 and 2 to carry one when auras is 2 or 3; with no children nothing changes, and
    /// with four or more only the first aura is colored.
    /// </summary>
    private void SetAuras(int auras) {
        if (transform.childCount == 0 || !transform.GetChild(0))
            return;

        if (transform.GetChild(0).GetComponent<ParticleSystem>()) {
            magicOrigin = transform.GetChild(0);

            wand.aura1 = transform.GetChild(0);
            var main = wand.aura1.GetComponent<ParticleSystem>().main;
            // main returns a module struct whose setters write straight to the particle system, so
            // no reassignment is needed.
            main.startColor = wand.aura1Color;

            // Two or three auras both color the second child; only three reaches the third.
            if (auras == 2 || auras == 3) {
                wand.aura2 = transform.GetChild(1);
                var main2 = wand.aura2.GetComponent<ParticleSystem>().main;
                main2.startColor = wand.aura2Color;
            }
            if (auras == 3) {
                wand.aura3 = transform.GetChild(2);
                var main3 = wand.aura3.GetComponent<ParticleSystem>().main;
                main3.startColor = wand.aura3Color;
            }
        }
    }

    [PunRPC]
    public void PickUpWand(int ownerID, int wandID) {
        // Ignores the call unless wandID matches this wand's view.
        if (base.photonView.ViewID != wandID)
            return;

        // Searches every Player-tagged object for the one whose PhotonView owner has ownerID, and
        // attaches the wand to each match.
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in players) {
            if (player.GetComponent<PlayerBase>().photonView.Owner.ActorNumber == ownerID) {

                InitializeWand(player);
            }
        }
    }
}
