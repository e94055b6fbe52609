/*
 * Drives one networked player character in a Photon room. The copy this client controls, or any
 * copy when offline, reads keyboard and mouse input each frame, moves the CharacterController,
 * turns the camera pivot, regenerates mana, totals build energy and redraws the health, mana and
 * energy bars; copies controlled by other clients only move the camera pivot, and only while they
 * are being spectated. Casting passes from input (animator flags plus the LeftClick trigger) to
 * AnimCast, then to a firing coroutine, then to RPCs that make remote copies spawn matching
 * projectiles with the same IDs. The local inventory has six slots with the builder wand in slot
 * 5, and item switches and drops are mirrored to other clients through buffered RPCs. At zero
 * health the player drops its items, sets its 'remaining' room property to false and hands the
 * camera to another player before its object is destroyed.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Player Base inherits from 'MonoBehaviourPunCallbacks' to synchronise
/// the network objects across all devices connected to the experience.
/// 
/// This script holds all the player functionality - inventory, build
/// system, magic system, input management
/// </summary>
public class PlayerBase : MonoBehaviourPunCallbacks
{
    // The next few variables hold public and private references to other scripts / objects obntained at either the start or when a bool is true.
    #region Public Player Movement Fields
    [HideInInspector] public float speed = 8f;              // Players walking speed
    [HideInInspector] public float sprintSpeed = 15f;       // Players sprint speed
    [HideInInspector] public float jumpSpeed = 10f;         // Players jumping speed
    [HideInInspector] public float camSpeed = 5f;           // Camera Speed
    [HideInInspector] public float gravity = 20f;           // Gravity
    #endregion

    #region Private Player Movement Fields
    /// <summary>
    /// Added to the player's y position in HandleCamPivot, so the camera pivot sits one unit above
    /// the transform origin.
    /// </summary>
    private float heightOffset = 1f;    // Height offset for the camera to use
    /// <summary>
    /// Counts consecutive frames in which the ground ray misses. Fall fires only once it exceeds 1:
    /// frame one sees 0, frame two sees 1, frame three sees 2 and triggers, so stepping off a ledge
    /// starts the fall on the third airborne frame. Landing resets it to 0.
    /// </summary>
    private int jumpOffset = 0;         // Offset used for jumping
    #endregion

    #region Remote Variables
    /* Variables for performance reasons */
    Vector3 spellScale = Vector3.one;                       // Used for orb of variable size
    /// <summary>
    /// Fetched in Awake on the local branch only; remote copies never reach MovementInput, which is
    /// the only code that uses it.
    /// </summary>
    private CharacterController characterController;        // Player's character controller

    // This is used for how sensitive key input is because it bugs out when it's not 90% off. ( it tells the camera to zoom is too fast )
    public float keySensitivity = 0.5f;                     // Keyboard movements for camera aiming
    #endregion

    #region Public Script Instances
    private BasicCameraBehaviour basicCameraBehaviour;
    /// <summary>
    /// Re-read every frame in MagicInput from the held wand object's WandScript and set to null
    /// when no wand object is held; AnimCast does nothing while it is null.
    /// </summary>
    private Wand activeWand = null;
    /// <summary>
    /// Assigned in Awake on the local branch only.
    /// </summary>
    [HideInInspector] public Animator anim;                 // Animator to control player animations
    /// <summary>
    /// colObj is the exact collider object hit when a drain starts, and the drain continues only
    /// while the ray keeps hitting it. drainObj is the nearest object in its parent chain with
    /// MaterialDrainValue, found by CheckForDrainScript, and is the object energy is taken from.
    /// </summary>
    private GameObject drainObj, colObj;
    private RoundOverDisplay roundOverDisplay;              // Display is initialised on start with value obtained in the scene end manager
    private DefeatedCounterDisplay defeatedCounterDisplay;  // Display is initialised on start with value obtained in the scene end manager
    [HideInInspector] public PotionScript activePotion = null; // Currently active potion
    private CanvasHandler canvasHandler;                    // Obtained at start by searching for a game object
    #endregion

    #region UI Members
    [HideInInspector] public ItemUI itemUI;           // Obtained and intialised on start by searching for a tagged game object
    [HideInInspector] public RectTransform selectBorder;    // Selection highlight box  
    [HideInInspector] public RectTransform healthBar;       // Health bar - Changes dynamically
    [HideInInspector] public RectTransform manaBar;         // Mana bar - Changes dynamically
    [HideInInspector] public RectTransform energyBar;
    public Text healthText;
    public Text manaText;
    public Text energyText;
    [HideInInspector] public HitMarker hitMarker;                // Hit Marker used for Dueling
    #endregion

    #region Actions using old body rotation before update
    private float yRot;             // y
    /* used in  1) Movement input*/
    private float startSpeed;         // Walking speed            [ Initialised at Start ]
    #endregion

    #region Public Camera Properties
    /* Camera variables are supposed to be obtained from the main camera used in the scene : */
    [HideInInspector] public Transform camPivot;
    #endregion

    #region Public Body Properties
    [HideInInspector] public GameObject neckPivot;
    #endregion

    #region Public Vectors
    /// <summary>
    /// Only y is written, copied from the camera pivot's yaw in CheckInput, and the whole vector
    /// becomes the body's euler angles, so the body turns with the camera's yaw but not its pitch.
    /// </summary>
    [HideInInspector] public Vector3 playerRotation;
    /// <summary>
    /// Accumulated camera angles. x (pitch) is clamped to -65..35 in HandleCamPivot; y (yaw) grows
    /// without a limit.
    /// </summary>
    [HideInInspector] public Vector3 pivotRotation;
    #endregion

    #region Player Stats
    /// <summary>
    /// Set to 100 in Awake, lowered by DoDamage, raised by potions and cut back to 100 by
    /// CheckHealth.
    /// </summary>
    [HideInInspector] public float playerHealth;
    /// <summary>
    /// Starts at 0 and is capped at 100 by HandleMana. Each projectile costs 1, and a value below
    /// zero triggers the RefreshMana lockout.
    /// </summary>
    [HideInInspector] public float wandMana;
    /// <summary>
    /// Added as-is on each Update where regeneration is allowed, with no Time.deltaTime scaling.
    /// </summary>
    [HideInInspector] public float manaRegenVal;
    /// <summary>
    /// Rebuilt every frame from buildEnergies.TotalEnergy() and clamped to 0..500. A drain can only
    /// start while it is below 500.
    /// </summary>
    [HideInInspector] public float buildEnergy;
    /// <summary>
    /// Length of the RefreshMana lockout in real-time seconds, during which mana stays at 0.
    /// </summary>
    [HideInInspector] public float refreshRate;
    [HideInInspector] public Color energyColor;
    #endregion

    #region Public Equipments
    /// <summary>
    /// Locally this is six slots: indices 0-4 for keys 1-5 and index 5 for the builder wand, padded
    /// with nulls in Awake. Remote copies start with only the builder wand at index 0, which is why
    /// SwitchItem picks index 0 for them.
    /// </summary>
    [HideInInspector] public List<GameObject> inventory;
    #endregion

    #region Public Building Materials
    [HideInInspector] public GameObject healthPotion;
    /// <summary>
    /// Fills inventory slot 5 on the local copy and slot 0 on remote copies. It is shown and hidden
    /// by toggling its MeshRenderer instead of activating or deactivating the object.
    /// </summary>
    [HideInInspector] public GameObject builderWand;
    [HideInInspector] public GameObject shieldPotion;
    #endregion

    #region Public Magical Properties
    /// <summary>
    /// Replaced every frame by SetActiveWandSpell with the prefab for the held wand's type. Awake
    /// falls back to the orb so CastSpell has a prefab before any wand is held.
    /// </summary>
    [HideInInspector] public GameObject spellPrefab;
    // Materials and the that make up a spell sphere
    [HideInInspector] public GameObject orb;
    [HideInInspector] public GameObject beam;
    [HideInInspector] public GameObject scatter;
    [HideInInspector] public GameObject burst;
    #endregion

    #region Public Game Objects
    /// <summary>
    /// The object in the selected slot; it can be the builder wand or null.
    /// </summary>
    [HideInInspector] public GameObject activeItem = null;
    /// <summary>
    /// Cleared by NewActiveItem and DropItem when the held item changes kind or is dropped. Wand
    /// casting input is read only while this is set.
    /// </summary>
    [HideInInspector] public GameObject activeWandObj;
    /// <summary>
    /// Potion drinking input is read only while this is set; NewActiveItem and DropItem clear it.
    /// </summary>
    [HideInInspector] public GameObject activePotionObj;
    #endregion

    #region Public Transforms
    /// <summary>
    /// Set to the camera pivot in Awake when the pivot had to be looked up. Projectiles spawn at
    /// its position.
    /// </summary>
    [HideInInspector] public Transform spawnPoint;
    #endregion

    #region Public Integers
    /// <summary>
    /// Indexes both inventory and selectSpots: 0-4 for the numbered slots and 5 for the builder
    /// wand.
    /// </summary>
    [HideInInspector] public int activeItemNum = 0;
    /// <summary>
    /// Last numbered slot chosen outside build mode. It stays within 0-4, so toggling build mode or
    /// dropping while in it returns to that slot.
    /// </summary>
    [HideInInspector] public int lastItemNum = 0;
    #endregion

    #region Public Floats
    [HideInInspector] public float spellTravelSpeed = 20f;
    [HideInInspector] public float drainSpeed = 0.5f;
    [HideInInspector] public float gainedEnergy = 0f;
    #endregion

    #region Public Bools
    /// <summary>
    /// False during the RefreshMana lockout, when HandleMana neither regenerates nor caps mana.
    /// </summary>
    [HideInInspector] public bool refreshed = true;
    [HideInInspector] public bool inStorm = false;
    [HideInInspector] public bool sprint = false;
    [HideInInspector] public bool inAir = false;
    [HideInInspector] public bool spawnDelay = true;
    /// <summary>
    /// Guards Defeated so items are dropped and the spectator switch is started once, although
    /// CheckHealth keeps calling it while health is zero.
    /// </summary>
    [HideInInspector] public bool defeated = false;
    [HideInInspector] public bool jumped = false;       // Used for jump animation
    [HideInInspector] public bool drinking = false;     // Is drinking animation playing
    /// <summary>
    /// Mirrored into the animator by WandAnimsAndBools. AutoCast keeps firing while it is true, and
    /// HandleMana pauses regeneration while it is set.
    /// </summary>
    [HideInInspector] public bool autoFire = false;
    /// <summary>
    /// Mirrored into the animator's Charged bool. ChargeCast keeps charging while it is true, and
    /// HandleMana pauses regeneration while it is set.
    /// </summary>
    [HideInInspector] public bool charging = false;
    /// <summary>
    /// True for 0.25 s after a single-shot cast, pausing mana regeneration.
    /// </summary>
    [HideInInspector] public bool delayMana = false;
    /// <summary>
    /// When true, SwitchToSpectatorMode skips its 3-second wait.
    /// </summary>
    [HideInInspector] public bool outOfBounds = false;
    #endregion

    #region Private Vectors
    /// <summary>
    /// Per-frame movement along the body's forward axis, from the vertical input axis times the
    /// current speed.
    /// </summary>
    private Vector3 forwardVelocity = Vector3.zero;
    private Vector3 horizontalVelocity = Vector3.zero;
    private Vector3 upwardVelocity = Vector3.zero;
    /// <summary>
    /// Only y carries state between frames as the vertical speed. x and z are rebuilt every frame
    /// but are not read.
    /// </summary>
    private Vector3 moveDirection = Vector3.zero;
    #endregion

    #region Magical Members
    [HideInInspector] public Transform magicSpawn;
    [HideInInspector] public Transform rightHand, leftHand;
    [HideInInspector] public LineRenderer energyBeam;
    /// <summary>
    /// Rebuilt at the end of CheckInput from the centre of the screen. MagicInput and EnergyDrain
    /// run earlier in the frame, so they use the previous frame's ray.
    /// </summary>
    private Ray magicRay;
    private RaycastHit hit;
    private Vector3 magicDir;
    private float gScale;
    /// <summary>
    /// True while a held drain keeps its target; once the button is released, its value makes
    /// EnergyDrain call StopDrain on the following frame.
    /// </summary>
    private bool draining = false;
    /// <summary>
    /// True from the start of a drain until StopDrain. While set, firing is refused, AnimCast
    /// cancels its cast and the beam end is left at the hit point.
    /// </summary>
    private bool canDrain = false;
    private bool energyFull = false;
    /// <summary>
    /// Its list is replaced with an empty one in Awake, and HandleEnergy totals it every frame to
    /// get buildEnergy.
    /// </summary>
    [HideInInspector] public EnergyList buildEnergies;
    #endregion

    #region Building Members
    /// <summary>
    /// Toggled by Q. While it is on, number keys and the scroll wheel do not change slots.
    /// </summary>
    private bool buildMode = false;
    /// <summary>
    /// Anchored positions for the selection border, indexed by activeItemNum. The six entries match
    /// the six inventory slots, and the last belongs to the builder wand slot.
    /// </summary>
    private Vector2[] selectSpots = {
         new Vector2 (-240, 60),
         new Vector2 (-190, 60),
         new Vector2 (-140, 60),
         new Vector2 (-90, 60),
         new Vector2 (-40, 60),
         new Vector2 (-190, 110) // BuildWand
    };
    #endregion

    private bool casting;

    /// <summary>
    /// Set by DoDamage whenever a damaging player is given. After defeat, this player's object is
    /// the first choice of spectator target.
    /// </summary>
    private PlayerBase lastPlayerToDamagePlayer;
    /// <summary>
    /// Set on another player's copy by SwitchToSpectatorMode, which lets that copy's Update move
    /// the camera pivot to follow it.
    /// </summary>
    private bool spectating = false;

    /// <summary>
    /// Splits on ownership. A copy controlled by another client hides its last child and keeps only
    /// the builder wand in its inventory. The local or offline copy resets its stats, pads the
    /// inventory to six slots, finds any unassigned UI reference by tag and marks itself as
    /// remaining in the room.
    /// </summary>
    private void Awake()
    {
        lastPlayerToDamagePlayer = null;

        spectating = false;

        // A missing photonView fails the check, and offline (not connected) copies also take the
        // local branch, so single-player setup runs the full initialisation.
        if (photonView && (!photonView.IsMine && PhotonNetwork.IsConnected))
        {

            // This will disable the PlayerCamPivot that is in the scene by default (if connected to an online game and is just a visiting player)
            if (this.transform.childCount > 0)
                this.transform.GetChild(this.transform.childCount - 1).gameObject.SetActive(false);

            // Leaves a single entry, so the builder wand sits at index 0 on remote copies;
            // SwitchItem and DropItem's list compaction depend on this layout.
            inventory.Clear();
            inventory.Add(builderWand);
        }
        else
        {
            this.playerHealth = 100f;
            this.wandMana = 0f;

            this.buildEnergy = 0f;

            this.startSpeed = speed;

            this.canDrain = false;

            // Both ends at the left hand draw a zero-length beam, the idle state that CheckInput
            // keeps up while no drain is active.
            energyBeam.SetPosition(0, leftHand.transform.position);
            energyBeam.SetPosition(1, leftHand.transform.position);


            this.anim = GetComponent<Animator>();
            this.characterController = GetComponent<CharacterController>();

            this.inventory.Clear();

            buildEnergies.list.Clear();
            buildEnergies.list = new List<Energy>();

            // Uses Unity's object-to-bool conversion, so this is true for a null or destroyed
            // prefab.
            if (spellPrefab == false) // If you don't have an active wand to verify the normal projectile type, use the orb.
                spellPrefab = orb;

            // Pads to six entries so index 5 exists before the builder wand is stored there and
            // indices 0-4 can hold empty slots.
            while (this.inventory.Count < 6)
            { this.inventory.Add(null); }

            this.inventory[5] = this.builderWand;

            // When the pivot is unassigned, the scene's tagged pivot serves as both camera pivot
            // and projectile spawn point, and this player registers itself with the shared item
            // display. A preassigned pivot leaves spawnPoint and the display registration
            // unchanged.
            if (!camPivot)
            {
                this.camPivot = GameObject.FindGameObjectWithTag("Camera Pivot").transform;
                this.spawnPoint = camPivot;
                ItemDisplays.itemDisplay.playerBase = this;
            }

            // Each UI reference is looked up by tag only when it is not already assigned, so the
            // scene must contain an object with each tag for the lookup's GetComponent call to
            // have a target.
            if (selectBorder == null)
                this.selectBorder = GameObject.FindGameObjectWithTag("Selection Border").GetComponent<RectTransform>();

            if (healthBar == null)
                this.healthBar = GameObject.FindGameObjectWithTag("Health Bar").GetComponent<RectTransform>();
            if (manaBar == null)
                this.manaBar = GameObject.FindGameObjectWithTag("Mana Bar").GetComponent<RectTransform>();
            if (energyBar == null)
                this.energyBar = GameObject.FindGameObjectWithTag("Energy Bar").GetComponent<RectTransform>();

            if (healthText == null)
                this.healthText = GameObject.FindGameObjectWithTag("Health Text").GetComponent<Text>();
            if (manaText == null)
                this.manaText = GameObject.FindGameObjectWithTag("Mana Text").GetComponent<Text>();
            if (energyText == null)
                this.energyText = GameObject.FindGameObjectWithTag("Energy Text").GetComponent<Text>();

            if (itemUI == null)
                this.itemUI = GameObject.FindGameObjectWithTag("Item UI").GetComponent<ItemUI>();

            if (hitMarker == null)
                hitMarker = GameObject.FindGameObjectWithTag("HitMarker").GetComponent<HitMarker>();

            // The round-over and defeated-counter displays are fetched only alongside
            // canvasHandler, so they stay null if it was preassigned or no Game Manager exists;
            // the round-over checks elsewhere test for null first.
            if (canvasHandler == null)
            {
                GameObject gameManager = GameObject.FindGameObjectWithTag("Game Manager");

                if (gameManager)
                {
                    canvasHandler = gameManager.GetComponent<CanvasHandler>();
                    if (roundOverDisplay == null)
                        roundOverDisplay = gameManager.GetComponent<RoundOverDisplay>();
                    if (defeatedCounterDisplay == null)
                        defeatedCounterDisplay = gameManager.GetComponent<DefeatedCounterDisplay>();
                }
            }

            // Publishes a per-player custom property that Photon shares with the other clients in
            // the room; Defeated sets it back to false.
            if (PhotonNetwork.IsConnected)
            {
                Hashtable hash = new Hashtable
                {
                    { "remaining", true }
                };
                PhotonNetwork.LocalPlayer.SetCustomProperties(hash);
            }
        }


    }


    /// <summary>
    /// AdjustedMouse is called for every copy but its result is discarded here; HandleCamPivot
    /// calls it again for the values it uses. Remote copies do nothing more unless spectated. The
    /// local copy checks health, handles input, moves the camera, updates mana and energy, redraws
    /// the bars, moves the selection border and sets the arm animation layer.
    /// </summary>
    private void Update()
    {
        // Made it run always, because player wasnt looking when not sync with network
        AdjustedMouse();
        if (photonView && (!photonView.IsMine && PhotonNetwork.IsConnected))
        {
            if (spectating)
            {

                HandleCamPivot();
            }
        }
        else
        {
            CheckHealth();
            CheckInput();
            HandleCamPivot();

            HandleMana();
            HandleEnergy();

            AdjustBars();


            // Changes the selectBorder as you scroll around
            selectBorder.anchoredPosition = selectSpots[activeItemNum];

            // This if statement is just to make sure the mesh renderer enables when active. This is b/c the default state disables itself, and active values always call in the awake function.
            BuildWandRandomizer.isActive = builderWand.GetComponent<MeshRenderer>().enabled;

            // Layer 1 gets full weight while a non-potion item (a wand or the builder wand) is
            // held, and zero weight with a potion or an empty hand.
            if (activeItem != null && !activeItem.GetComponent<PotionScript>())
            {
                anim.SetLayerWeight(1, 1f);
            }
            else
            {
                anim.SetLayerWeight(1, 0f);
            }
        }
    }

    #region Checking Input
    /// <summary>
    /// Caps health at 100, e.g. 80 plus a potion worth 50 gives 130, which is cut to 100. At zero
    /// or below it calls Defeated every frame, which acts only the first time.
    /// </summary>
    private void CheckHealth()
    {
        if (playerHealth > 100)
            playerHealth = 100;

        if (playerHealth <= 0)
            Defeated();
    }
    /// <summary>
    /// Handles cursor locking, then movement, casting, inventory and potion input unless the emote
    /// wheel is open, and finally turns the body and neck to the camera yaw and rebuilds the aiming
    /// ray.
    /// </summary>
    private void CheckInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Commenting this out caused tiny issue which probably doesn't matter ( cursor shows when round is over )
            // Tiny issue is fine but slight wrapping around issue is not as it could give cheaters an advantage
            if (roundOverDisplay == null || !roundOverDisplay.IsRoundOver())
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }

        // Runs after the click check, so a click on the same frame as Escape, or while the map or
        // wheel is open, still leaves the cursor unlocked and visible.
        if (Input.GetKeyDown(KeyCode.Escape) || MapScript.toggleMap || AnimationWheel.toggleWheel)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        // With the emote wheel open, movement, casting and inventory input are skipped, and
        // ResetInputsAndAnims zeroes the movement and cast animation state.
        if (!AnimationWheel.toggleWheel)
        {
            MovementInput();

            // While a potion is being drunk, casting and slot switching are blocked, but movement
            // and potion input still run.
            if (!drinking)
            {
                MagicInput();
                InventoryInput();
            }

            PotionAnimation();
        }
        else
            ResetInputsAndAnims();

        playerRotation.y = camPivot.eulerAngles.y;
        // A Lerp with t = 1 returns the target exactly, so the body snaps to the camera yaw. While
        // the wheel is open or an emote plays, the body keeps its current rotation.
        transform.eulerAngles = (AnimationWheel.toggleWheel || AnimationWheel.emoteActive) ? transform.eulerAngles : Vector3.Lerp(transform.eulerAngles, playerRotation, 1f);
        neckPivot.transform.eulerAngles = transform.eulerAngles;
        // The beam start follows the left hand every frame. The end follows it too unless a drain
        // is active, in which case EnergyDrain has placed it on the hit point.
        energyBeam.SetPosition(0, leftHand.transform.position);
        if (!canDrain)
        {
            energyBeam.SetPosition(1, leftHand.transform.position);
        }

        // A viewport ray through (0.5, 0.5) goes through the centre of the screen, where the
        // crosshair aims.
        magicRay = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
    }
    /// <summary>
    /// Zeroes the movement blend values and the drink layer, and clears the auto and charge flags
    /// without firing LeftClick, which also ends the AutoCast and ChargeCast loops.
    /// </summary>
    private void ResetInputsAndAnims()
    {
        anim.SetFloat("xDir", 0f);
        anim.SetFloat("yDir", 0f);
        anim.SetLayerWeight(3, 0f);
        WandAnimsAndBools(false, false, false);
    }
    // This function handles movement, which will be called wherever handling input is
    private void MovementInput()
    {
        // Sprint doubles the animator direction values, e.g. full forward gives yDir 2 instead of
        // 1, while the actual speed switches between sprintSpeed and startSpeed (15 and 8 by
        // default).
        sprint = Input.GetKey(KeyCode.LeftShift);
        speed = sprint ? sprintSpeed : startSpeed;
        float xyMultiplier = sprint ? 2f : 1f;

        anim.SetFloat("xDir", Input.GetAxis("Horizontal") * xyMultiplier);
        anim.SetFloat("yDir", Input.GetAxis("Vertical") * xyMultiplier);

        // The ground probe casts a ray straight down from the transform, as long as the
        // controller's half-height. A hit means the player is near the ground, but landing and
        // jumping still wait for CharacterController.isGrounded.
        if (Physics.Raycast(transform.position, -Vector3.up, characterController.bounds.extents.y))
        {
            if (!characterController.isGrounded)
            {
                moveDirection.y -= this.gravity * Time.deltaTime;
            }
            else
            {
                // Runs on the first grounded frame after being airborne: it fires Land, clears the
                // vertical speed and resets the jump state and the fall frame counter.
                if (inAir)
                {
                    inAir = false;
                    anim.SetTrigger("Land");
                    moveDirection.y = 0;
                    jumped = false;
                    jumpOffset = 0;
                }

                // GetButton reads a held button, so holding jump starts a new jump on the first
                // grounded frame after a landing.
                if (Input.GetButton("Jump"))
                {
                    inAir = true;
                    anim.SetTrigger("Jump");
                    jumped = true;
                    moveDirection.y = jumpSpeed;
                }
            }
        }
        else
        {
            // Fires only when the player left the ground without jumping, since a jump sets
            // jumped, and only after the frame counter passes 1.
            if ((!jumped && (jumpOffset > 1)))
            {
                anim.SetTrigger("Fall");
                inAir = true;
                jumped = true;
            }

            jumpOffset++;

            // With the default gravity of 20 at 60 frames per second, this removes about 0.33 from
            // the vertical speed per frame, so a jump at 10 reaches its peak after about half a
            // second.
            moveDirection.y -= this.gravity * Time.deltaTime;
        }

        // Horizontal motion uses the body's own axes, which CheckInput has turned to the camera
        // yaw, so "forward" follows the camera.
        forwardVelocity = Input.GetAxis("Vertical") * transform.forward * speed;
        horizontalVelocity = Input.GetAxis("Horizontal") * transform.right * speed;
        upwardVelocity = transform.up * moveDirection.y;
        moveDirection = new Vector3(Input.GetAxis("Horizontal") * speed, moveDirection.y, Input.GetAxis("Vertical") * speed);

        // The summed velocities are per second, so multiplying by Time.deltaTime turns them into
        // this frame's displacement.
        characterController.Move((forwardVelocity + horizontalVelocity + upwardVelocity) * Time.deltaTime);
    }
    #endregion

    #region MAGIC INPUT
    /// <summary>
    /// EnergyDrain runs first whether or not a wand is held. With a wand, the spell prefab follows
    /// its type every frame, pressing fire with mana left and no drain active starts the cast
    /// animation, and releasing clears the auto and charge flags.
    /// </summary>
    private void MagicInput()
    {
        EnergyDrain();

        if (activeWandObj)
        {
            activeWand = activeWandObj.GetComponent<WandScript>().wand;
            SetActiveWandSpell(activeWand.type);

            if (Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.H))
            {
                if (this.wandMana > 0 && !canDrain)
                {
                    // Auto and charged wands ignore repeated presses while their loop flag is
                    // already set, while a plain wand triggers again on every press.
                    if (activeWand.subType == WandSubType.Auto)
                    {
                        if (!autoFire)
                        {
                            WandAnimsAndBools(true, false, true);
                        }
                    }
                    else if (activeWand.subType == WandSubType.Charged)
                    {
                        if (!charging)
                        {
                            WandAnimsAndBools(false, true, true);
                        }
                    }
                    else
                    {
                        WandAnimsAndBools(false, false, true);
                    }
                }
            }
            // Clearing autoFire and charging ends the AutoCast and ChargeCast loops on their next
            // check; no LeftClick trigger is sent.
            if (Input.GetButtonUp("Fire1") || Input.GetKeyUp(KeyCode.H))
            {
                WandAnimsAndBools(false, false, false);
            }
        }
        else
        {
            activeWand = null;
        }
    }

    /// <summary>
    /// A press lowers the stack count and updates the display straight away, before the drink
    /// animation. Health is added later in DrankPotion, and drinking blocks another press until
    /// then.
    /// </summary>
    private void PotionAnimation()
    {
        if (activePotionObj)
        {
            if (Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.H))
            {
                if (!drinking)
                {
                    activePotion.stackNumber--;
                    ItemDisplays.itemDisplay.UpdateAmount(activePotion);
                    activePotionObj.SetActive(true);
                    drinking = true;
                    anim.SetLayerWeight(3, 1);
                    anim.SetTrigger("Drink");
                }
            }
        }
    }
    /// <summary>
    /// Finishes a drink started in PotionAnimation: it hides the potion, adds its value to health
    /// (CheckHealth caps it at 100 next frame) and drops and destroys the potion once its stack is
    /// empty.
    /// </summary>
    public void DrankPotion()
    {
        activePotionObj.SetActive(false);
        this.playerHealth += activePotion.potion.value;
        anim.SetLayerWeight(3, 0);
        if (activePotion.stackNumber <= 0)
        {
            DropItem(activePotion.gameObject);
            if (PhotonNetwork.IsConnected && PhotonNetwork.IsMasterClient)
                PhotonNetwork.Destroy(activePotion.gameObject);
            else
                Destroy(activePotion.gameObject);
        }
        drinking = false;
    }
    public void UpdatePotionVals()
    {
    }
    private void SetActiveWandSpell(WandType type)
    {
        this.spellPrefab = GetSpellPrefab(type);
    }

    /// <summary>
    /// Used both when casting locally and by the RPC handlers, so every client maps a wand type to
    /// the same prefab. An unknown type gives null.
    /// </summary>
    private GameObject GetSpellPrefab(WandType type)
    {
        switch (type)
        {
            case WandType.Beam:
                return beam;
            case WandType.Scatter:
                return scatter;
            case WandType.Orb:
                return orb;
            case WandType.Burst:
                return burst;
            default:
                return null;
        }
    }

    /// <summary>
    /// Keeps the autoFire and charging fields in step with the animator bools. The calls in this
    /// class use (true, false, true) to start auto fire, (false, true, true) to start charging,
    /// (false, false, true) for a single shot and (false, false, false) to stop.
    /// </summary>
    private void WandAnimsAndBools(bool auto, bool charge, bool trigger)
    {
        this.autoFire = auto; this.charging = charge;
        anim.SetBool("Auto", auto); anim.SetBool("Charged", charge);
        if (trigger)
            anim.SetTrigger("LeftClick");
    }

    /// <summary>
    /// Runs the cast on the controlling copy only and chooses the firing coroutine by wand subtype.
    /// If a drain began after the click, it clears the flags instead. DelayMana starts only if it
    /// is not already running, so during rapid single shots the regeneration pause ends 0.25 s
    /// after the first of them.
    /// </summary>
    public void AnimCast()
    {
        if (photonView && (!photonView.IsMine && PhotonNetwork.IsConnected))
        {
            return;
        }

        if (activeWand != null)
        {
            if (this.canDrain == false)
            {
                if (activeWand.subType == WandSubType.None)
                { StartCoroutine(CastSpell(activeWand)); if (!delayMana) { StartCoroutine(DelayMana()); } }
                else if (activeWand.subType == WandSubType.Auto)
                { StartCoroutine(AutoCast(activeWand)); }
                else
                { StartCoroutine(ChargeCast(activeWand)); }
            }
            else
            {
                WandAnimsAndBools(false, false, false);
            }
        }
    }
    IEnumerator DelayMana()
    {
        this.delayMana = true;
        yield return new WaitForSeconds(0.25f);
        this.delayMana = false;
    }
    /// <summary>
    /// Fires once at once, then every 0.25 s while autoFire holds and mana is positive. With
    /// spellNum 1 that is 4 shots, or 4 mana, per second, and regeneration is paused while autoFire
    /// is set.
    /// </summary>
    IEnumerator AutoCast(Wand wand)
    {
        StartCoroutine(CastSpell(wand));

        while (autoFire && this.wandMana > 0)
        {
            yield return new WaitForSeconds(0.25f);
            StartCoroutine(CastSpell(wand));
        }

        yield return null;
    }
    /// <summary>
    /// Casts at once with base values when charging was already cleared by the time it starts.
    /// Otherwise it resets the wand to base values and builds up the charge while the button is
    /// held, spending 0.1 mana per tick.
    /// </summary>
    IEnumerator ChargeCast(Wand wand)
    {
        float timer = 0;
        if (!charging)
            StartCoroutine(CastSpell(wand));

        // Resets scale, damage and speed before charging, so each charge starts from the wand's
        // base values.
        this.spellScale = Vector3.one;
        wand.damage = wand.baseDamage;
        wand.spellSpeed = wand.baseSpeed;

        while (charging)
        {
            if (this.wandMana <= 0)
            {
                WandAnimsAndBools(false, false, false);
                break;
            }

            // Waits at least 0.01 s; at common frame rates that is one frame, so ten ticks take at
            // least 0.1 s.
            yield return new WaitForSeconds(0.01f);

            this.wandMana -= 0.1f;

            timer += 1;

            // The timer steps by whole numbers from 0, so the exact comparison is reached. Every
            // ten ticks, damage rises by 1 up to maxDamage and an orb grows by 0.1 per step and
            // slows by 0.5 down to minSpeed; other types speed up by 0.5 up to maxSpeed. For
            // example, an orb with base damage 10 has damage 11 and scale 1.1 after ten ticks.
            if (timer == 10)
            {
                if (wand.damage < wand.maxDamage)
                {
                    wand.damage++;
                    if (wand.type == WandType.Orb) { this.spellScale += new Vector3(0.1f, 0.1f, 0.1f); }
                }

                if (wand.type == WandType.Orb)
                {
                    if (wand.spellSpeed > wand.minSpeed)
                    { wand.spellSpeed -= 0.5f; }
                    else
                    { wand.spellSpeed = wand.minSpeed; }
                }
                else
                {
                    if (wand.spellSpeed < wand.maxSpeed)
                    { wand.spellSpeed += 0.5f; }
                    else
                    { wand.spellSpeed = wand.maxSpeed; }
                }

                timer = 0;
            }
        }

        yield return null;
    }
    /// <summary>
    /// Spawns wand.spellNum projectiles on this client, gives each a new ID and this view as owner,
    /// charges 1 mana per projectile and destroys each after 2 s. It sends one RPC per projectile
    /// for orb and beam, and one batched RPC for scatter and burst, then resets the wand to its
    /// base values.
    /// </summary>
    IEnumerator CastSpell(Wand wand)
    {
        magicDir = magicRay.direction;
        // Turns the prefab's forward axis onto the aiming ray. The spawn position and direction
        // are taken once, so burst projectiles share them even if the player moves during the
        // burst.
        Quaternion spellRot = Quaternion.FromToRotation(spellPrefab.transform.forward, magicDir);
        Vector3 spellSpawn = this.spawnPoint.position;


        /*
         * Each shot needs to know which spell values it's got before it gets called remotely. Spell values would include pitch and yaw vector
         * values, type of gun (since they all have different modifiers).
         */
        float[] xRotations, yRotations;
        int[] projectileIDs;
        xRotations = new float[wand.spellNum];
        yRotations = new float[wand.spellNum];
        projectileIDs = new int[wand.spellNum];
        for (int i = 0; i < wand.spellNum; i++)
        {
            if (wand.type == WandType.Scatter)
            {
                xRotations[i] = Random.Range(-0.05f, 0.05f);
                yRotations[i] = Random.Range(-0.05f, 0.05f);
                // The random offsets are added straight to the quaternion's x and y and build up
                // across iterations, so later pellets drift further. FireScatter repeats the same
                // sums from the same base rotation to rebuild the spread on other clients.
                spellRot.x += xRotations[i];
                spellRot.y += yRotations[i];
            }

            GameObject magic = Instantiate(spellPrefab, spellSpawn, spellRot);
            if (wand.type == WandType.Orb)
            {
                magic.transform.localScale = this.spellScale;
            }
            magic.GetComponent<Rigidbody>().velocity = magic.transform.forward * wand.spellSpeed;
            Projectile projectile = magic.GetComponent<Projectile>();
            projectile.SetDamage(wand.damage);
            // The shared ID lets ProjectileHit find and destroy the matching copy of this
            // projectile on every client.
            int projectileID = Projectile.GetNextAvailableProjectileID();
            projectile.SetProjectileID(projectileID);
            if (photonView && PhotonNetwork.IsConnected)
            {
                projectile.SetOwnerViewID(photonView.ViewID);
            }
            // Mana can go negative here, e.g. a scatter with spellNum 5 fired at 3 mana leaves -2,
            // which makes HandleMana start the RefreshMana lockout.
            this.wandMana -= 1;

            StartCoroutine(DestroyProjectile(magic));

            // Spaces burst projectiles 0.05 s apart; FireRemoteBurst waits the same time between
            // spawns on other clients.
            if (wand.type == WandType.Burst)
                yield return new WaitForSeconds(0.05f);

            if (photonView && PhotonNetwork.IsConnected)
            {
                if (wand.type != WandType.Scatter && wand.type != WandType.Burst)
                {
                    PhotonDebugger.IncrementNumberOfMessages("fire");
                    // Sends the final velocity rather than the speed, so a charged orb arrives
                    // with its charged speed and scale.
                    photonView.RPC("FireProjectile", RpcTarget.Others, photonView.ViewID, wand.type, this.spellPrefab.transform.forward, spellSpawn, magicDir, this.spellScale, magic.transform.forward * wand.spellSpeed, wand.damage, projectileID);
                }
            }
            projectileIDs[i] = projectileID;


        }
        // Scatter and burst send one message after the loop so the receiver gets every ID and, for
        // scatter, every offset together.
        if (photonView && PhotonNetwork.IsConnected)
        {
            if (wand.type == WandType.Scatter)
            {
                PhotonDebugger.IncrementNumberOfMessages("fire");
                photonView.RPC("FireScatter", RpcTarget.Others, photonView.ViewID, wand.type, this.spellPrefab.transform.forward, spellSpawn, magicDir, this.spellScale, wand.spellSpeed, wand.damage, wand.spellNum, xRotations, yRotations, projectileIDs);
            }
            else if (wand.type == WandType.Burst)
            {
                PhotonDebugger.IncrementNumberOfMessages("fire");
                photonView.RPC("FireBurst", RpcTarget.Others, photonView.ViewID, wand.type, this.spellPrefab.transform.forward, spellSpawn, magicDir, this.spellScale, wand.spellSpeed, wand.damage, wand.spellNum, projectileIDs);
            }
        }

        // Spell reset if charged wand
        wand.damage = wand.baseDamage;
        wand.spellSpeed = wand.baseSpeed;
        this.spellScale = Vector3.one;
    }

    /// <summary>
    /// Runs on other clients' copies of the shooter. It rebuilds one projectile from the sent
    /// rotation, velocity, damage and ID, with the sent scale used only for orbs.
    /// </summary>
    [PunRPC]
    public void FireProjectile(int ownerViewID, int spellType, Vector3 fwd, Vector3 pos, Vector3 dir, Vector3 scl, Vector3 vel, float dmg, int projectileID)
    {
        WandType type = (WandType)spellType;
        GameObject magicObj = Instantiate(GetSpellPrefab(type), pos, Quaternion.FromToRotation(fwd, dir));

        if (type == WandType.Orb)
        {
            magicObj.transform.localScale = scl;
        }

        magicObj.GetComponent<Rigidbody>().velocity = vel;
        Projectile projectile = magicObj.GetComponent<Projectile>();
        projectile.SetDamage(dmg);
        projectile.SetProjectileID(projectileID);
        projectile.SetOwnerViewID(ownerViewID);

        StartCoroutine(DestroyProjectile(magicObj));
    }
    /// <summary>
    /// Rebuilds a scatter shot on other clients by repeating the shooter's offset sums from the
    /// same base rotation, with each pellet moving at the sent speed.
    /// </summary>
    [PunRPC]
    public void FireScatter(int ownerViewID, int spellType, Vector3 fwd, Vector3 pos, Vector3 dir, Vector3 scl, float speed, float dmg, int projectileCount, float[] xRotations, float[] yRotations, int[] projectileIDs)
    {
        WandType type = (WandType)spellType;
        GameObject prefab = GetSpellPrefab(type);

        Quaternion spellRot = Quaternion.FromToRotation(fwd, dir);

        // Spawns no more pellets than the smallest of the sent count and array lengths, e.g. a
        // count of 5 with 4 IDs gives 4, so a short array cannot be read past its end.
        int count = projectileIDs == null ? 0 : Mathf.Min(projectileCount, projectileIDs.Length);
        if (type == WandType.Scatter)
        {
            count = (xRotations == null || yRotations == null) ? 0 : Mathf.Min(count, Mathf.Min(xRotations.Length, yRotations.Length));
        }

        for (int i = 0; i < count; i++)
        {
            if (type == WandType.Scatter)
            {
                spellRot.x += xRotations[i];
                spellRot.y += yRotations[i];
            }
            GameObject magicObj = Instantiate(prefab, pos, spellRot);
            magicObj.GetComponent<Rigidbody>().velocity = magicObj.transform.forward * speed;
            Projectile projectile = magicObj.GetComponent<Projectile>();
            projectile.SetDamage(dmg);
            projectile.SetProjectileID(projectileIDs[i]);
            projectile.SetOwnerViewID(ownerViewID);

            StartCoroutine(DestroyProjectile(magicObj));
        }
    }

    /// <summary>
    /// Hands off to a coroutine so the 0.05 s gap between burst projectiles can be reproduced on
    /// this client.
    /// </summary>
    [PunRPC]
    public void FireBurst(int ownerViewID, int spellType, Vector3 fwd, Vector3 pos, Vector3 dir, Vector3 scl, float speed, float dmg, int projectileCount, int[] projectileIDs)
    {
        StartCoroutine(FireRemoteBurst(ownerViewID, spellType, fwd, pos, dir, scl, speed, dmg, projectileCount, projectileIDs));
    }
    IEnumerator FireRemoteBurst(int ownerViewID, int spellType, Vector3 fwd, Vector3 pos, Vector3 dir, Vector3 scl, float speed, float dmg, int projectileCount, int[] projectileIDs)
    {
        WandType type = (WandType)spellType;
        GameObject prefab = GetSpellPrefab(type);
        Quaternion spellRot = Quaternion.FromToRotation(fwd, dir);

        int count = projectileIDs == null ? 0 : Mathf.Min(projectileCount, projectileIDs.Length);

        for (int i = 0; i < count; i++)
        {
            GameObject magicObj = Instantiate(prefab, pos, spellRot);
            magicObj.GetComponent<Rigidbody>().velocity = magicObj.transform.forward * speed;
            Projectile projectile = magicObj.GetComponent<Projectile>();
            projectile.SetDamage(dmg);
            projectile.SetProjectileID(projectileIDs[i]);
            projectile.SetOwnerViewID(ownerViewID);

            StartCoroutine(DestroyProjectile(magicObj));
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// A press starts a drain when the ray hits a drainable object within 40 units and build energy
    /// is under 500. While held, the drain continues only if the ray stays on the same collider in
    /// range and DrainColor keeps returning true. Once released, the drain is stopped on a later
    /// frame.
    /// </summary>
    private void EnergyDrain()
    {
        if (Input.GetButtonDown("Fire2") || (Input.GetKeyDown(KeyCode.U)))
        {
            if (Physics.Raycast(this.magicRay, out hit))
            {
                if (hit.collider != null)
                {
                    if (CheckForDrainScript(hit.collider.gameObject) && hit.distance <= 40f)
                    {
                        if (this.buildEnergy < 500f)
                        {
                            colObj = hit.collider.gameObject;
                            canDrain = true;
                            anim.SetLayerWeight(2, 1);
                            anim.SetTrigger("RightClick");
                            anim.SetBool("Drain", true);
                        }
                    }
                }
            }
        }

        if (Input.GetButton("Fire2") || (Input.GetKey(KeyCode.U)))
        {
            if (canDrain)
            {
                if (Physics.Raycast(this.magicRay, out hit))
                {
                    // Leaving the first-hit collider or moving beyond 40 units ends the drain
                    // straight away, before DrainColor is called.
                    if (hit.collider.gameObject == colObj && hit.distance <= 40f)
                    {
                        energyBeam.SetPosition(1, hit.point);
                        draining = true;
                    }
                    else
                    {
                        StopDrain();
                        return;
                    }
                    // Called on every held frame with this player; a false result ends the drain,
                    // and StopDrain then collects the energy through GetEnergy.
                    if (!drainObj.GetComponent<MaterialDrainValue>().DrainColor(this))
                    { StopDrain(); }
                }
                else
                {
                    StopDrain();
                }
            }
        }
        else if (Input.GetButtonUp("Fire2") || (Input.GetKeyUp(KeyCode.U)))
        {
            // On the release frame only the Drain bool is cleared. draining is still true, so the
            // final branch calls StopDrain on the next frame.
            if (canDrain)
            { anim.SetBool("Drain", false); }
        }
        else
        {
            if (draining)
            {
                StopDrain();
                draining = false;
            }
        }
    }

    /// <summary>
    /// Walks up the parent chain to the first object with MaterialDrainValue, e.g. a child mesh
    /// under an object whose gScale is 0.4 makes that object drainObj and returns true. The search
    /// stops at the first object with the component, so a gScale of 1 or more there returns false
    /// without looking higher.
    /// </summary>
    private bool CheckForDrainScript(GameObject obj)
    {
        if (obj.GetComponent<MaterialDrainValue>())
        {
            if (obj.GetComponent<MaterialDrainValue>().gScale < 1f)
            {
                this.drainObj = obj;
                return true;
            }
        }
        else if (obj.transform.parent)
            return CheckForDrainScript(obj.transform.parent.gameObject);

        drainObj = null;
        return false;
    }
    /// <summary>
    /// Does nothing on a copy controlled by another client. It collects energy from drainObj before
    /// clearing it, recomputes the energy total at once so the bar reflects it, and fades the drain
    /// animation layer.
    /// </summary>
    public void StopDrain()
    {
        if (photonView && (PhotonNetwork.IsConnected && !photonView.IsMine))
        {
            return;
        }
        if (this.drainObj)
        { this.drainObj.GetComponent<MaterialDrainValue>().GetEnergy(this); }
        this.canDrain = false;
        this.drainSpeed = 0;
        this.drainObj = null;
        this.colObj = null;
        HandleEnergy();

        StartCoroutine(DrainBeGone());
    }
    /// <summary>
    /// Fades animation layer 2 from 1 to 0 over about a third of a second (gone rises by three
    /// times the frame time). It stops early if a new drain begins, so it does not lower that
    /// drain's layer weight.
    /// </summary>
    IEnumerator DrainBeGone()
    {
        float gone = 0;
        float beam = 1;

        while (gone < 1f && !canDrain)
        {
            gone += Time.deltaTime * 3;
            beam = Mathf.Lerp(1, 0, gone);
            anim.SetLayerWeight(2, beam);
            yield return null;
        }

        yield return null;
    }
    #endregion

    #region INVENTORY INPUT
    /// <summary>
    /// Q toggles build mode and swaps between slot 5 and the last numbered slot. Outside build
    /// mode, keys 1-5 pick a slot and scrolling moves one slot, with 4 wrapping to 0 and 0 to 4.
    /// Any key press other than Q, including movement keys, ends an active emote.
    /// </summary>
    private void InventoryInput()
    {
        bool change = true;
        if (Input.anyKeyDown || Input.GetAxisRaw("Mouse ScrollWheel") != 0)
        {
            if (!Input.GetKeyDown(KeyCode.Q))
            {
                AnimationWheel.emoteActive = false;

                // In build mode, number keys and scrolling are consumed without changing slots.
                if (buildMode)
                {
                    if (Input.GetKeyDown(KeyCode.Alpha1)) { }
                    else if (Input.GetKeyDown(KeyCode.Alpha2)) { }
                    else if (Input.GetKeyDown(KeyCode.Alpha3)) { }
                    else if (Input.GetAxisRaw("Mouse ScrollWheel") < 0)
                    { }
                    else if (Input.GetAxisRaw("Mouse ScrollWheel") > 0)
                    { }

                    change = false;
                }
                else
                {
                    if (Input.GetKeyDown(KeyCode.Alpha1))
                    {
                        activeItemNum = 0;
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        activeItemNum = 1;
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha3))
                    {
                        activeItemNum = 2;
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha4))
                    {
                        activeItemNum = 3;
                    }
                    else if (Input.GetKeyDown(KeyCode.Alpha5))
                    {
                        activeItemNum = 4;
                    }
                    else if (Input.GetAxisRaw("Mouse ScrollWheel") < 0)
                    {
                        activeItemNum = activeItemNum == 4 ? 0 : activeItemNum + 1;
                    }
                    else if (Input.GetAxisRaw("Mouse ScrollWheel") > 0)
                    {
                        activeItemNum = activeItemNum == 0 ? 4 : activeItemNum - 1;
                    }

                    // The check comes before lastItemNum is updated, so choosing the current slot,
                    // or pressing a key with no slot binding, changes nothing.
                    if (lastItemNum == activeItemNum)
                        change = false;

                    lastItemNum = activeItemNum;
                }
            }
            else
            {
                AnimationWheel.emoteActive = false;
                buildMode = !buildMode;
                // For example, with slot 2 selected, Q sets slot 5 and keeps lastItemNum at 2, and
                // a second Q returns to slot 2.
                activeItemNum = activeItemNum == 5 ? lastItemNum : 5;
            }
        }
        else
        {
            change = false;
        }

        if (change)
        {
            NewActiveItem(inventory[activeItemNum]);
            SetActiveItem();
        }

        // Drop the item in keyboard hand
        if (Input.GetKeyDown(KeyCode.F) && activeItem != null && activeItemNum != 5)
        {
            // F drops the held item, except in the builder wand slot.
            DropItem(activeItem);
        }
    }
    /// <summary>
    /// Tells other clients what this player now holds: the item's view ID, -2 for the builder wand
    /// or -1 for an empty slot. An item without a PhotonView that is not the builder wand sends
    /// nothing.
    /// </summary>
    private void SetActiveItem()
    {

        if (photonView && PhotonNetwork.IsConnected)
        {
            if (inventory[activeItemNum] && inventory[activeItemNum].GetPhotonView())
            {
                PhotonDebugger.IncrementNumberOfMessages("switch");
                // OthersBuffered keeps the message on the server, so clients joining later replay
                // the current selection.
                photonView.RPC("SwitchItem", RpcTarget.OthersBuffered, photonView.ViewID, inventory[activeItemNum].GetPhotonView().ViewID);
            }
            else if (inventory[activeItemNum] == builderWand)
            {
                PhotonDebugger.IncrementNumberOfMessages("switch");
                photonView.RPC("SwitchItem", RpcTarget.OthersBuffered, photonView.ViewID, -2); // Build wand
            }
            else if (inventory[activeItemNum] == null)
            {
                PhotonDebugger.IncrementNumberOfMessages("switch");
                photonView.RPC("SwitchItem", RpcTarget.OthersBuffered, photonView.ViewID, -1);
            }
        }
    }

    /// <summary>
    /// Cancels auto fire or charging and puts away the old item, then brings out the new one. The
    /// builder wand is shown by its renderer, not by SetActive, and potions are not activated here
    /// because PotionAnimation shows them while drinking.
    /// </summary>
    private void NewActiveItem(GameObject item)
    {
        if (this.autoFire || this.charging)
        { anim.SetTrigger("Cancel"); this.autoFire = false; this.charging = false; this.spellScale = Vector3.one; }

        if (activeItem != null)
        {
            if (activeItem.tag != "Builder Wand")
                activeItem.GetComponent<ItemScript>().isActive = false;

            if (activeItem.tag != "Potion" && activeItem.tag != "Builder Wand")
                activeItem.SetActive(false);

            if (activeItem.tag == "Builder Wand")
                activeItem.GetComponent<MeshRenderer>().enabled = false;

            if (item)
            {
                // Switching between a potion and a wand clears the reference of the kind being put
                // away; the reference for the incoming item is not set here.
                if (activeItem.tag == "Potion" && item.tag == "Wand")
                    activePotionObj = null;
                if (activeItem.tag == "Wand" && item.tag == "Potion")
                    activeWandObj = null;
            }
        }

        activeItem = item;
        if (activeItem != null)
        {
            if (activeItem.tag != "Potion" && activeItem.tag != "Builder Wand")
                activeItem.SetActive(true);

            if (activeItem.tag != "Builder Wand")
                activeItem.GetComponent<ItemScript>().isActive = true;

            if (activeItem.tag == "Builder Wand")
            {
                activeItem.GetComponent<MeshRenderer>().enabled = true;
                activeWandObj = null;
                activePotionObj = null;
            }
        }
        else
        {
            activeWandObj = null;
            activePotionObj = null;
        }
    }
    #endregion

    #region PLAYER HANDLING
    /// <summary>
    /// At 100 or more it caps mana; below zero it starts the RefreshMana lockout, which clears
    /// refreshed at once so one lockout starts per depletion. Otherwise it regenerates unless
    /// firing or in the post-shot delay, e.g. 0.1 per frame at 60 frames per second gives 6 mana
    /// per second.
    /// </summary>
    private void HandleMana()
    {
        if (refreshed)
        {
            if (this.wandMana >= 100)
                this.wandMana = 100;
            else if(this.wandMana < 0) {
                StartCoroutine(RefreshMana());
            } else {
                if(!charging && !autoFire && !delayMana)
                    this.wandMana += manaRegenVal;
            }
        }
    }
    /// <summary>
    /// Rebuilds the total from the energy list instead of adding to it, then clamps it to 0..500.
    /// </summary>
    private void HandleEnergy()
    {
        this.buildEnergy = buildEnergies.TotalEnergy();
        if (this.buildEnergy >= 500f)
        {
            this.buildEnergy = 500f;
            energyFull = true;
        }
        else if (this.buildEnergy < 0)
        {
            this.buildEnergy = 0f;
            energyFull = false;
        }
        else
            energyFull = false;
    }
    #endregion

    #region PLAYER ADJUST FUNCTIONS
    private Vector2 AdjustedMouse()
    {
        float a = 0, b = 0;
        if (Input.GetKey(KeyCode.I))
        {
            a -= (1f * keySensitivity);
        }
        if (Input.GetKey(KeyCode.K))
        {
            a += (1f * keySensitivity);
        }
        if (Input.GetKey(KeyCode.J))
        {
            b -= (1f * keySensitivity);
        }
        if (Input.GetKey(KeyCode.L))
        {
            b += (1f * keySensitivity);
        }

        a -= Input.GetAxis("Mouse Y");
        b += Input.GetAxis("Mouse X");

        return new Vector2(a, b);
    }
    /// <summary>
    /// If the pivot is missing, it is looked up and not moved this frame. Otherwise it sits above
    /// the player and turns by the input times camSpeed, e.g. 0.5 × 5 = 2.5 degrees per frame.
    /// Pitch is held between looking 65 degrees up and 35 degrees down.
    /// </summary>
    private void HandleCamPivot()
    {
        if (!camPivot)
            camPivot = GameObject.FindGameObjectWithTag("Camera Pivot").transform;
        else
        {
            camPivot.position = new Vector3(transform.position.x, transform.position.y + this.heightOffset, transform.position.z);
            pivotRotation += new Vector3(AdjustedMouse().x * this.camSpeed, AdjustedMouse().y * this.camSpeed, 0);

            if (pivotRotation.x > 35)
                pivotRotation.x = 35;
            else if (pivotRotation.x < -65)
                pivotRotation.x = -65;

            camPivot.eulerAngles = this.pivotRotation;
        }
    }

    /// <summary>
    /// Bar widths are scaled values: 100 health or mana gives 250 units, and 500 energy gives 145
    /// units (0.29 per point). The text shows the rounded value, or 0 at or below zero.
    /// </summary>
    private void AdjustBars()
    {
        if (healthBar)
        {
            healthBar.sizeDelta = new Vector2(2.5f * this.playerHealth, healthBar.sizeDelta.y);
            string s = this.playerHealth <= 0 ? "0" : Mathf.RoundToInt(this.playerHealth).ToString();
            healthText.text = s + " / " + 100;
        }
        if (manaBar)
        {
            manaBar.sizeDelta = new Vector2(2.5f * this.wandMana, manaBar.sizeDelta.y);
            string s = this.wandMana <= 0 ? "0" : Mathf.RoundToInt(this.wandMana).ToString();
            manaText.text = s + " / " + 100;
        }

        if (energyBar)
        {
            energyBar.sizeDelta = new Vector2(0.29f * this.buildEnergy, energyBar.sizeDelta.y);
            string s = this.buildEnergy <= 0 ? "0" : Mathf.RoundToInt(this.buildEnergy).ToString();
            energyText.text = s + " / " + 500;
        }
    }
    /// <summary>
    /// Uses real time, so the lockout lasts refreshRate seconds even if Time.timeScale changes.
    /// </summary>
    IEnumerator RefreshMana()
    {
        this.wandMana = 0f;
        this.refreshed = false;
        yield return new WaitForSecondsRealtime(this.refreshRate);
        this.refreshed = true;
    }

    /// <summary>
    /// Stops before the last slot, so the builder wand in slot 5 of the local inventory stays.
    /// Every other filled slot is thrown with force 500 in a random horizontal direction.
    /// </summary>
    void DropAllItems()
    {
        for (int i = 0; i < inventory.Count - 1; i++)
        {
            if (inventory[i])
            {
                this.DropItem(inventory[i], 500f);
            }
        }
    }
    /// <summary>
    /// If the builder wand is held, it first switches back to the last numbered slot; asking to
    /// drop the builder wand then drops that slot's item instead, or nothing if it is empty. The
    /// item is then reset to a world pickup, removed from its slot and, on the controlling copy,
    /// pushed, reported to other clients and removed from the item display.
    /// </summary>
    public void DropItem(GameObject item, float forceMagnitude = 0, Vector3 direction = default(Vector3))
    {
        // Switch to most recent active item
        if (activeItem == builderWand)
        {
            buildMode = false;
            activeItemNum = lastItemNum;
            NewActiveItem(inventory[activeItemNum]);
            SetActiveItem();
            if (item == builderWand)
                item = activeItem;
            if (item == null)
            {
                return;
            }
        }


        if (activeWandObj == item)
        { activeWandObj = null; }

        // Cleared whatever kind of item is dropped.
        activePotionObj = null;

        ItemScript itemScript = item.GetComponent<ItemScript>();
        itemScript.pickedUp = false;
        itemScript.isActive = false;
        itemScript.enabled = true;
        itemScript.EnableSphereCollider();

        item.transform.parent = null;
        // A potion lies at scale 1 tilted -45 degrees with its parts shown; any other item lies at
        // scale 2.25 tilted -130 degrees.
        if (item.gameObject.tag == "Potion")
        {
            item.transform.localScale = Vector3.one;
            item.transform.localEulerAngles = new Vector3(-45, 0, 0);
            foreach (GameObject g in item.GetComponent<PotionScript>().potionParts)
            { g.SetActive(true); }
        }
        else
        {
            item.transform.localScale = Vector3.one * 2.25f;
            item.transform.localEulerAngles = new Vector3(-130f, 0, 0);
        }

        itemScript.myOwner = null;
        item.SetActive(true);
        // The slot is set to null instead of removed, so the other indices, and the selectSpots
        // positions they map to, stay aligned on the local copy.
        int itemIndex = inventory.IndexOf(item);
        if (itemIndex >= 0)
            inventory[itemIndex] = null;
        activeItem = null;

        WandScript wand = item.GetComponent<WandScript>();
        PotionScript potion = item.GetComponent<PotionScript>();
        if (wand)
        {
            wand.HideParticleEffects();
        }

        // Remote copies compact their list by removing empty entries instead of keeping six fixed
        // slots.
        if (photonView && (!photonView.IsMine && PhotonNetwork.IsConnected)) { inventory.RemoveAll(slot => slot == null); }
        else
        {
            PhotonView itemPhotonView;
            if ((itemPhotonView = item.GetComponent<PhotonView>()) != null)
            {
                Vector3 d = direction;
                if (forceMagnitude > 0) // Force Magnitude is the same as what is passed into AddForceToItem
                {
                    // A force with no direction picks a random horizontal one, e.g. a Random.Range
                    // result of 90 turns forward (+z) into +x.
                    if (d == Vector3.zero)
                    {
                        d = Quaternion.Euler(0, Random.Range(0, 360), 0) * Vector3.forward;
                    }

                    if (wand)
                        wand.AddForceToItem(forceMagnitude, d);
                    if (potion)
                        potion.AddForceToItem(forceMagnitude, d);
                }
                // A single item sends its force and direction, so other clients throw it the same
                // way. A stack sends zero force and its count instead, so on other clients it
                // drops in place.
                if (PhotonNetwork.IsConnected && photonView.Owner != null)
                {
                    if (!itemScript.stackable)
                    {
                        PhotonDebugger.IncrementNumberOfMessages("drop item");
                        itemPhotonView.RPC("DropItem", RpcTarget.OthersBuffered, photonView.Owner.ActorNumber, itemPhotonView.ViewID, forceMagnitude, d);
                    }
                    else
                    {
                        PhotonDebugger.IncrementNumberOfMessages("drop item stack");
                        itemPhotonView.RPC("DropItemStack", RpcTarget.OthersBuffered, photonView.Owner.ActorNumber, itemPhotonView.ViewID, 0f, Vector3.zero, itemScript.stackNumber);
                    }
                }
            }
            ItemDisplays.itemDisplay.RemoveItem(itemIndex);
        }
    }

    #endregion

    #region COLLISION HANDLING
    /// <summary>
    /// Runs once per player: it clears the 'remaining' property, throws out the inventory, turns
    /// off the arm and drain layers, plays the defeat animation and starts the switch to
    /// spectating.
    /// </summary>
    private void Defeated()
    {
        if (!defeated)
        {
            if (PhotonNetwork.IsConnected)
            {
                Hashtable hash = new Hashtable
                {
                    { "remaining", false }
                };
                PhotonNetwork.LocalPlayer.SetCustomProperties(hash);
            }

            DropAllItems();
            anim.SetLayerWeight(1, 0);
            anim.SetLayerWeight(2, 0);
            anim.SetTrigger("Defeat");
            this.defeated = true;
            StartCoroutine(SwitchToSpectatorMode());
        }
    }

    /// <summary>
    /// After a 3-second wait (skipped when out of bounds), and if the round is still on, it points
    /// spectating at the last attacker or the first other player. With no target, or with no
    /// round-over display, it goes straight to destroying this player's object.
    /// </summary>
    IEnumerator SwitchToSpectatorMode()
    {
        if (!outOfBounds)
            yield return new WaitForSeconds(3f);

        if (roundOverDisplay != null && !roundOverDisplay.IsRoundOver())
        {
            // Sets the camera to an enemy, if they don't have any active wand they instantly destory and the client can still join as a spectator.
            // This will also destroy the player object and not have a transform for the camera to attach to, so return out of the coroutine here.
            Transform spectatorTransform;

            // Unity's null check is also true when the attacker's object has since been destroyed,
            // and another target is then searched for.
            if (!lastPlayerToDamagePlayer)
            {
                spectatorTransform = GetNewCameraTargetTransform();
            }
            else
                spectatorTransform = lastPlayerToDamagePlayer.transform;

            if (spectatorTransform == null)
            {
                if (PhotonNetwork.IsConnected)
                    PhotonNetwork.Destroy(photonView);
                else
                    Destroy(gameObject);
                yield break;
            }
            else
            {

                // Setting the flag on the target's copy makes that copy's Update move the camera
                // pivot to follow it on this client.
                spectatorTransform.GetComponent<PlayerBase>().spectating = true;

                // Spectator mode for after you're defeated, nothing is active execpt to swap with an alive player to view the fight.
                if (canvasHandler)
                {
                    canvasHandler.SetCanvasAsActive(CanvasHandler.CanvasType.Spectator);
                }
                else
                {
                    Debug.Log("No Canvas Handler Set");
                }
            }
            
        }

        // Destroy the defeated player, it will destroy after they get transported, but still needs to remove the object, it's just sitting there from defeat spawn and could cause bugs.
        if (PhotonNetwork.IsConnected)
            PhotonNetwork.Destroy(photonView);
        else
            Destroy(gameObject);
    }


    /// <summary>
    /// Offline there is nobody else to watch, so it returns null. Online it returns the first
    /// tagged player whose view this client does not control, in whatever order the tag search
    /// returns them.
    /// </summary>
    public static Transform GetNewCameraTargetTransform()
    {

        if (PhotonNetwork.IsConnected == false)
        {
            return null;
        }
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < players.Length; i++)
        {
            PhotonView photonView = players[i].GetPhotonView();
            if (photonView && !photonView.IsMine)
            {
                return players[i].transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Gives every projectile, local or remote, a 2-second lifetime unless a hit destroys it
    /// sooner.
    /// </summary>
    IEnumerator DestroyProjectile(GameObject magic)
    {
        yield return new WaitForSeconds(2f);
        Destroy(magic);
    }

    /// <summary>
    /// Ignores calls whose player ID is not this object's view. The builder wand comes from the
    /// last slot on the controlling copy and from slot 0 on remote copies. Any other ID is matched
    /// against the items' view IDs, and an ID that is not found changes nothing.
    /// </summary>
    [PunRPC]
    public void SwitchItem(int playerID, int itemID)
    {
        if (photonView.ViewID != playerID)
            return;

        if (itemID == -1) // no item
            this.NewActiveItem(null);
        else if (itemID == -2) // Build wand
            this.NewActiveItem(inventory[photonView.IsMine ? inventory.Count - 1 : 0]);
        else
        {
            // Find the item in the inventory and switch to it
            foreach (var item in this.inventory)
            {
                if (!item) continue;

                if (item.GetPhotonView() && item.GetPhotonView().ViewID == itemID)
                {
                    this.NewActiveItem(item);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Applies specified damage to player and returns true if player was defeated by the damage otherwise returns false
    /// </summary>
    public bool DoDamage(float damage, PlayerBase damagingPlayer = null)
    {
        // No damage is taken in the Launcher scene or once the round is over.
        if (SceneManager.GetActiveScene().name == "Launcher")
        {
            return false;
        }

        if (roundOverDisplay && roundOverDisplay.IsRoundOver())
        {
            return false;
        }

        // The attacker is recorded before the health check, so the killing hit's attacker is the
        // one defeat uses as spectator target.
        if (damagingPlayer)
            lastPlayerToDamagePlayer = damagingPlayer;

        // For example, at 30 health a hit of 20 leaves 10 and returns false, and a hit of 30 or
        // more sets 0 and returns true. At 0 health any later hit returns false, so only the
        // defeating hit reports a defeat.
        if (playerHealth - damage > 0)
        {
            playerHealth -= damage;
            return false;
        }
        else if (playerHealth > 0)
        {
            playerHealth = 0;
            return true;
        }

        playerHealth = 0;

        return false;
    }

    /// <summary>
    /// A call that arrives on a copy this client does not control is passed to the local player's
    /// copy and stops there. There, the owner gets a hit marker and, on a defeat, a higher defeated
    /// count, and every client destroys its copy of the projectile by ID.
    /// </summary>
    [PunRPC]
    public void ProjectileHit(int projectileID, int VictimID, int OwnerViewID, bool defeated)
    {
        if (photonView.IsMine == false)
        {
            // Pass on to the local player
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].GetPhotonView().IsMine)
                {
                    players[i].GetComponent<PlayerBase>().ProjectileHit(projectileID, VictimID, OwnerViewID, defeated);
                    return;
                }
            }
        }

        if (OwnerViewID == this.photonView.ViewID)
        {
            StartCoroutine(hitMarker.Activate());
            if (defeated)
                defeatedCounterDisplay.SetDefeatedPlayersCount(defeatedCounterDisplay.GetDefeatedPlayersCount() + 1);
        }

        // The projectile may already be gone through its 2-second timer, so it is looked up and
        // checked before being destroyed.
        Projectile projectile = Projectile.GetProjectile(projectileID);
        if (projectile && projectile.gameObject)
            Destroy(projectile.gameObject);
    }

    public void SetSpectating(bool set)
    {
        spectating = set;
    }
    public bool IsSpectating()
    {
        return spectating;
    }

    public bool IsInBuildMode()
    {
        return buildMode;
    }
    #endregion
}
