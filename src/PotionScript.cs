/*
 * Handles a health or shield potion lying in the world. A local player's trigger shows a prompt,
 * and pressing E runs InitializePotion, which merges the potion into a held potion of the same
 * type and size or makes it the held item, dropping whatever was held. PickUpOrAddPotion replays
 * that choice on other clients. OnValidate derives rarity, colour, value and stack limit from the
 * size while editing.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stackable potion pickup. The holding player's client acts first, then announces the pickup to
/// the other clients by buffered RPC.
/// </summary>
public class PotionScript : ItemScript {
    [HideInInspector] public GameObject potionPrefab;

    public Potion potion;

    /// <summary>
    /// Index 0 is the health material and index 1 the shield material, used for the bottle's inside
    /// and the item display.
    /// </summary>
    [HideInInspector] public List<Material> potionMats;

    [HideInInspector] public List<GameObject> potionParts;
    [HideInInspector] public MeshRenderer inside;

    private string potionName;

    /// <summary>
    /// Runs the inherited Awake again, then makes this a stack of one that can merge.
    /// </summary>
    void Start() {
        Awake();
        stackable = true;
        stackNumber = 1;
    }

    /// <summary>
    /// While held, the player's active potion fields keep pointing at this potion.
    /// </summary>
    void Update() {
        base.Update();
        if (isActive) {
            UpdateActivePotion();
        }
    }

    new void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();
    }

    void OnTriggerEnter(Collider col) {
        if (col.gameObject.tag == "Player") {
            // Online, only the client owning the touching player reacts; remote players' copies
            // ignore the trigger.
            if (col.gameObject.GetPhotonView() && !col.gameObject.GetPhotonView().IsMine && PhotonNetwork.IsConnected) {
                return;
            }
            col.gameObject.GetComponent<PlayerBase>().itemUI.AssignUIPotion(this);
        }
    }

    void OnTriggerStay(Collider col) {
        if (col.gameObject.tag == "Player") {
            if (col.gameObject.GetPhotonView() && !col.gameObject.GetPhotonView().IsMine && PhotonNetwork.IsConnected) {
                return;
            }
            // Clears the prompt if it shows this potion, picks the potion up here, then tells the
            // other clients.
            if (Input.GetKeyDown(KeyCode.E)) {
                
                if(col.gameObject.GetComponent<PlayerBase>().itemUI.displayObj == gameObject) {
                    col.gameObject.GetComponent<PlayerBase>().itemUI.displayObj = null;
                }
                
                InitializePotion(col.gameObject);

                if (photonView && PhotonNetwork.IsConnected) {
                    PhotonDebugger.IncrementNumberOfMessages("pick up potion");
                    // OthersBuffered because this client has already picked it up; the actor
                    // number lets receivers find the same player.
                    photonView.RPC("PickUpOrAddPotion", RpcTarget.OthersBuffered, col.gameObject.GetComponent<PlayerBase>().photonView.Owner.ActorNumber, photonView.ViewID);
                }
            }
        }
    }

    void OnTriggerExit(Collider col) {
        if (col.gameObject.tag == "Player") {
            if (col.gameObject.GetPhotonView() && !col.gameObject.GetPhotonView().IsMine && PhotonNetwork.IsConnected) {
                return;
            }

            if (col.gameObject.GetComponent<PlayerBase>().itemUI.displayObj == gameObject) {
                col.gameObject.GetComponent<PlayerBase>().itemUI.displayObj = null;
            }
        }
    }

    /// <summary>
    /// True when the stack has room: with a limit of 3, a stack of 2 gives true, and 3 or 0 gives
    /// false.
    /// </summary>
    public bool CheckPotionNumber() {
        if (stackNumber == potion.maxStackNumber) {
            return false;
        }
        if (stackNumber < 1) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs on the picking client and, through PickUpOrAddPotion, on the others; localPlayer tells
    /// them apart and gates UI updates and outgoing RPCs. A held potion of the same type and size
    /// with room takes this one through AddPotion; every other held item is dropped by
    /// SwapItems(true); empty hands use SwapItems(false).
    /// </summary>
    void InitializePotion(GameObject player) {
        myOwner = player;
        playerBase = myOwner.GetComponent<PlayerBase>();
        pickedUp = true;
        isActive = true;
        // Disabling the trigger stops the prompt and E check from firing while the potion is held.
        gameObject.GetComponent<SphereCollider>().enabled = false;

        if (potion.type == PotionType.Health) {
            playerBase.activePotionObj = playerBase.healthPotion;
        }
        else {
            playerBase.activePotionObj = playerBase.shieldPotion;
        }
        bool localPlayer = (PhotonNetwork.IsConnected ? playerBase.photonView.IsMine : true);

        if (playerBase.activeItem != null) {
            PotionScript activeScript = playerBase.activeItem.GetComponent<PotionScript>();
            if(activeScript) {
                if(activeScript.potion.type == potion.type && activeScript.potion.size == potion.size ) {
                    if(activeScript.CheckPotionNumber()) {
                        AddPotion(activeScript, localPlayer);
                    }
                    else {
                        SwapItems(true, localPlayer);
                    }                    
                }
                else {
                    SwapItems(true, localPlayer);
                }
            }
            else
            {
                SwapItems(true, localPlayer);
            }
        }
        else {
            SwapItems(false, localPlayer);
        }
    }

    void UpdateActivePotion() {

        if (potion.type == PotionType.Health) {
            playerBase.activePotionObj = playerBase.healthPotion;
        }
        else {
            playerBase.activePotionObj = playerBase.shieldPotion;
        }

        playerBase.activePotion = this;
    }


    /// <summary>
    /// ownerID is 1 offline. If the stacks overflow, the held stack fills and this potion keeps the
    /// rest and is released: a Mini limit of 5 with 4 held and 3 here leaves 3 - (5 - 4) = 2 here
    /// and 5 held. Otherwise the whole stack moves over and this potion is removed.
    /// </summary>
    void AddPotion(PotionScript pScript, bool localPlayer = true) {
        int ownerID;
        if(PhotonNetwork.IsConnected) {
            ownerID = playerBase.photonView.Owner.ActorNumber;
        }
        else {
            ownerID = 1;
        }
        
        if (pScript.stackNumber + stackNumber > potion.maxStackNumber) {
            stackNumber -= (potion.maxStackNumber - pScript.stackNumber);
            pScript.stackNumber = potion.maxStackNumber;
            pickedUp = false;
            isActive = false;

            myOwner = null;
            playerBase = null;
        }
        else {
            pScript.stackNumber += stackNumber;
            isActive = false;

            if (PhotonNetwork.IsConnected) {
                if (localPlayer) {
                    PhotonDebugger.IncrementNumberOfMessages("pickup potion");
                    photonView.RPC("PickUpOrAddPotion", RpcTarget.AllBufferedViaServer, ownerID, pScript.photonView.ViewID);
                }
                
                if(PhotonNetwork.IsMasterClient) {
                    StartCoroutine(WaitAndDestroyPhoton());
                }
            }
            else if (!PhotonNetwork.IsConnected) {
                Destroy(gameObject);
            }
        }

        if(localPlayer) {
            ItemDisplays.itemDisplay.UpdateAmount(pScript);
        }     
    }

    IEnumerator WaitAndDestroyPhoton() {
        // Real-time wait, so a changed timeScale does not delay it.
        yield return new WaitForSecondsRealtime(0.5f);
        PhotonNetwork.Destroy(photonView);
    }

    /// <summary>
    /// itemToDrop is true when the player holds something that must be dropped first.
    /// </summary>
    void SwapItems(bool itemToDrop, bool localPlayer = true) {
        if (itemToDrop) {
            if (photonView && PhotonNetwork.IsConnected && localPlayer) {

                // Non-stackable items are dropped with DropItem; stackable ones use DropItemStack,
                // which also sends the held count.
                if (!playerBase.activeItem.GetComponent<ItemScript>().stackable) {
                    PhotonDebugger.IncrementNumberOfMessages("drop potion");
                    photonView.RPC("DropItem", RpcTarget.AllBufferedViaServer, playerBase.photonView.Owner.ActorNumber, playerBase.activeItem.GetPhotonView().ViewID, 0.0f, Vector3.zero);
                }
                else {
                    PhotonDebugger.IncrementNumberOfMessages("drop potion stack");
                    photonView.RPC("DropItemStack", RpcTarget.AllBufferedViaServer, playerBase.photonView.Owner.ActorNumber, playerBase.activeItem.GetPhotonView().ViewID, 0.0f, Vector3.zero, playerBase.activeItem.GetComponent<ItemScript>().stackNumber);
                }
            }

            // The drop itself runs on every client that calls SwapItems, whether or not it sent
            // the RPC.
            playerBase.DropItem(playerBase.activeItem, 0.0f, Vector3.zero);
        }

        if (localPlayer) {
            if (potion.type == PotionType.Health) {
                ItemDisplays.itemDisplay.AssignItem(potionPrefab, potionMats[0], this);
            }
            else {
                ItemDisplays.itemDisplay.AssignItem(potionPrefab, potionMats[1], this);
            }
        }

        // A remote player's copy appends to its inventory; the local or offline player writes into
        // the current active slot.
        if (playerBase.photonView && !playerBase.photonView.IsMine && PhotonNetwork.IsConnected) {
            playerBase.inventory.Add(this.gameObject);
        }
        else {
            playerBase.inventory[playerBase.activeItemNum] = this.gameObject;
        }

        this.transform.SetParent(playerBase.transform);

        foreach (GameObject potionPart in potionParts) {
            potionPart.SetActive(false);
        }

        playerBase.activeItem = this.gameObject;
    }
 
    /// <summary>
    /// The view ID must match this potion; the player whose actor number equals ownerID then picks
    /// it up on this client.
    /// </summary>
    [PunRPC]
    public void PickUpOrAddPotion(int ownerID, int potionID) {
        if (photonView.ViewID != potionID) {
            return;
        }

        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in players) {
            if (player.GetComponent<PlayerBase>().photonView.Owner.ActorNumber == ownerID) {
                InitializePotion(player);
            }
        }
    }

    void OnValidate() {
        // Size sets the stats: Mini value 10, stack 5; Quarter 25, 3; Half 50, 2; anything else
        // (Full) 100, 1, along with rarity and icon colour.
        if (potion.size == PotionSize.Mini) {
            potion.potionRarity = Rarity.Normal;
            potion.iconColor = new Color(80.0f/255.0f, 158.0f / 255.0f, 2.0f / 255.0f);
            potion.value = 10.0f;
            potion.maxStackNumber = 5;
            // The name is taken only for objects active in the hierarchy; the rename below has the
            // same check.
            if (gameObject.activeInHierarchy) {
                potionName = "Mini";
            }
        }
        else if (potion.size == PotionSize.Quarter) {
            potion.potionRarity = Rarity.Unique;
            potion.iconColor = new Color(0.0f, 147.0f / 255.0f, 185.0f / 255.0f);
            potion.value = 25.0f;
            potion.maxStackNumber = 3;
            if (gameObject.activeInHierarchy) {
                potionName = "Quarter";
            }
        }
        else if (potion.size == PotionSize.Half) {
            potion.potionRarity = Rarity.Super;
            potion.iconColor = new Color(172.0f / 255.0f, 78.0f / 255.0f, 212.0f / 255.0f);
            potion.value = 50.0f;
            potion.maxStackNumber = 2;
            if (gameObject.activeInHierarchy) {
                potionName = "Half";
            }
        }
        else {
            potion.potionRarity = Rarity.Extraordinary;
            potion.iconColor = new Color(218.0f / 255.0f, 132.0f / 255.0f, 61.0f / 255.0f);
            potion.value = 100.0f;
            potion.maxStackNumber = 1;
            if (gameObject.activeInHierarchy) {
                potionName = "Full";
            }
        }

        if (potion.type == PotionType.Health) {
            inside.material = potionMats[0];
        }
        else {
            inside.material = potionMats[1];
        }

        if (gameObject.name != potionName + " Potion" && gameObject.activeInHierarchy) {
            gameObject.name = potionName + " Potion";
        }
    }
}
