/*
 * Records blocks the local player builds, plus health and gray-scale changes reported through
 * AddHealthUpdate and AddGrayScaleUpdate, and sends them to other clients over Photon in batches
 * every half second of unscaled time. Build input is handled only when
 * buildHandler.UpdateBuildHandling returns true, but pending batches are flushed either way.
 * Receiving clients replay each batch in NetworkBuiltObjects, deferring through a coroutine while
 * GridHandler is still initializing. The buffers are replaced after each send window, so each
 * change goes out once.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Build : MonoBehaviour
{

    /// <summary>
    /// One pending placement: the grid node index, the rotation and the block type, which is later
    /// sent as a byte.
    /// </summary>
    struct BuiltBlock
    {
        public int index;
        public float rotation;
        public BlockType blockType;

        public BuiltBlock(int _index, float _rotation, BlockType _blockType)
        {
            index = _index;
            rotation = _rotation;
            blockType = _blockType;
        }
    }

    public BuildHandler buildHandler;
    public PhotonView photonView;

    /// <summary>
    /// These three collections are null until Start creates them, so AddHealthUpdate and
    /// AddGrayScaleUpdate must not be called before Start runs.
    /// </summary>
    private List<BuiltBlock> builtBlocks = null;
    private Dictionary<int, float> healthUpdate = null;
    private Dictionary<int, float> grayScaleUpdates = null;

    /// <summary>
    /// Seconds between batches, measured in unscaled time.
    /// </summary>
    private float sendRate = 0.5f;
    private float nextSendTime = 0.0f;

    // Start is called before the first frame update
    void Start()
    {
        // An Inspector reference takes precedence. Otherwise an object tagged "BuildHandler" must
        // exist, because Update calls buildHandler unconditionally.
        if (!buildHandler)
        {
            GameObject buildHandlerObject = GameObject.FindGameObjectWithTag("BuildHandler");
            if (buildHandlerObject)
            {
                buildHandler = buildHandlerObject.GetComponent<BuildHandler>();
            }
        }
        if (!photonView)
            photonView = GetComponent<PhotonView>();

        builtBlocks = new List<BuiltBlock>();
        healthUpdate = new Dictionary<int, float>();
        grayScaleUpdates = new Dictionary<int, float>();
    }

    // Update is called once per frame
    void Update()
    {
        // When build handling is inactive, input is skipped but damage and drain changes still get
        // flushed.
        if(!buildHandler.UpdateBuildHandling())
        {
            HandleNetworkUpdates();
            return;
        }

        if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.H))
        {
            // Only successful builds are queued.
            bool blockWasBuilt = buildHandler.OnBuildInput();
            if (blockWasBuilt)
            {
                //Network
                GridNode gridNode = buildHandler.GetGridNode();
                Block gridObject = buildHandler.GetCurrentBlock();
                BuiltBlock builtBlock = new BuiltBlock(gridNode.index, buildHandler.GetRotation(), gridObject.blockType);
                builtBlocks.Add(builtBlock);                
            }
        }

        HandleNetworkUpdates();
    }

    private void HandleNetworkUpdates()
    {
        // While offline, the buffers are not reset, so entries keep accumulating until a
        // connection exists.
        if (!PhotonNetwork.IsConnected)
            return;

        if (Time.unscaledTime > nextSendTime)
        {
            // Example: a send at 10.2 s schedules the next check after 10.7 s.
            nextSendTime = Time.unscaledTime + sendRate;
            // An empty window sends no RPC, but the buffers are still reset below.
            if (builtBlocks.Count > 0 || healthUpdate.Count > 0 || grayScaleUpdates.Count > 0)
            {
                string debugString = "";
                // The structs and dictionaries are flattened into parallel arrays whose matching
                // positions describe one entry.
                int[] indexes = new int[builtBlocks.Count];
                float[] rotations = new float[builtBlocks.Count];
                byte[] blockTypes = new byte[builtBlocks.Count];
                //Set data before
                for (int i = 0; i < builtBlocks.Count; i++)
                {
                    debugString = $"index: {builtBlocks[i].index}; rotation: {builtBlocks[i].rotation:0}; type: {builtBlocks[i].blockType}";
                    indexes[i] = builtBlocks[i].index;
                    rotations[i] = builtBlocks[i].rotation;
                    blockTypes[i] = (byte)builtBlocks[i].blockType;
                }
                int[] damagedIndexes = new int[healthUpdate.Count];
                float[] damagedHealth = new float[healthUpdate.Count];
                int c = 0;
                // Dictionary order is unspecified, but one counter fills both arrays, so each key
                // stays paired with its value.
                foreach (KeyValuePair<int, float> kv in healthUpdate)
                {
                    debugString = $"index: {kv.Key}; health: {kv.Value:0};";
                    damagedIndexes[c] = kv.Key;
                    damagedHealth[c] = kv.Value;
                    c++;
                }

                int[] grayScaleIndexes = new int[grayScaleUpdates.Count];
                float[] grayScaleValues = new float[grayScaleUpdates.Count];
                c = 0;
                foreach (KeyValuePair<int, float> kv in grayScaleUpdates)
                {
                    debugString = $"index: {kv.Key}; grayScale: {kv.Value};";
                    grayScaleIndexes[c] = kv.Key;
                    grayScaleValues[c] = kv.Value;
                    c++;
                }

                PhotonDebugger.IncrementNumberOfMessages("build");
                // OthersBuffered skips the sender and keeps the call on the server, so players who
                // join later replay every batch.
                photonView.RPC("NetworkBuiltObjects", RpcTarget.OthersBuffered, indexes, rotations, blockTypes, damagedIndexes, damagedHealth, grayScaleIndexes, grayScaleValues);
            }

            //Reset after
            builtBlocks = new List<BuiltBlock>();
            healthUpdate = new Dictionary<int, float>();
            grayScaleUpdates = new Dictionary<int, float>();
        }
    }

    /// <summary>
    /// Values for the same index add up within a window. Example: 0.1 then 0.2 for index 4 sends
    /// 0.3.
    /// </summary>
    public void AddGrayScaleUpdate(int materialDrainValueIndex, float grayScale)
    {
        if (grayScaleUpdates.ContainsKey(materialDrainValueIndex))
            grayScaleUpdates[materialDrainValueIndex] += grayScale;
        else
            grayScaleUpdates.Add(materialDrainValueIndex, grayScale);
    }

    /// <summary>
    /// Example: damage of 5 and then 3 to grid index 7 in one window is sent as a single entry of
    /// 8.
    /// </summary>
    public void AddHealthUpdate(int gridIndex, float health)
    {
        if (healthUpdate.ContainsKey(gridIndex))
        {
            healthUpdate[gridIndex] += health;
        }
        else
        {
            healthUpdate.Add(gridIndex, health);
        }
    }

    [PunRPC]
    public void NetworkBuiltObjects(int[] indexes, float[] rotations, byte[] blockTypes, int[] damagedIndexes, float[] damagedHealth, int[] grayScaleIndexes, float[] grayScaleValues)
    {
        // The grid must finish initializing before blocks can be placed, so the replay waits in a
        // coroutine.
        if (GridHandler.initializing)
        {
            StartCoroutine(WaitAndNetworkBuiltObjects(indexes, rotations, blockTypes, damagedIndexes, damagedHealth, grayScaleIndexes, grayScaleValues));
        }
        else
        {
            // Each loop runs to the shortest of its arrays. The damage and gray-scale pairs pass
            // their value array twice to fill the third slot.
            int builtCount = ParallelLength(indexes, rotations, blockTypes);
            for (int i = 0; i < builtCount; i++)
            {
                buildHandler.BuildObjectRemotely(indexes[i], rotations[i], (BlockType)blockTypes[i]);
            }
            int damagedCount = ParallelLength(damagedIndexes, damagedHealth, damagedHealth);
            for (int i = 0; i < damagedCount; i++)
            {
                buildHandler.DoDamageToBuiltObject(damagedIndexes[i], damagedHealth[i]);
            }
            int grayScaleCount = ParallelLength(grayScaleIndexes, grayScaleValues, grayScaleValues);
            for (int i = 0; i < grayScaleCount; i++)
            {
                // An index with no matching drain script is logged and skipped.
                MaterialDrainValue mat = MaterialDrainValue.GetMaterialDrainValue(grayScaleIndexes[i]);
                if (mat)
                    mat.Drain(grayScaleValues[i]);
                else
                    Debug.Log("no material drain value script found matching index: " + grayScaleIndexes[i]);                
            }
        }
    }

    /// <summary>
    /// Returns 0 if any array is null. Example: lengths 3, 2 and 3 give 2.
    /// </summary>
    private static int ParallelLength(System.Array a, System.Array b, System.Array c)
    {
        if (a == null || b == null || c == null)
            return 0;
        return Mathf.Min(a.Length, Mathf.Min(b.Length, c.Length));
    }

    /// <summary>
    /// Polls once per frame until initialization ends, then does the same replay as the immediate
    /// path.
    /// </summary>
    IEnumerator WaitAndNetworkBuiltObjects(int[] indexes, float[] rotations, byte[] blockTypes, int[] damagedIndexes, float[] damagedHealth, int[] grayScaleIndexes, float[] grayScaleValues)
    {
        while (GridHandler.initializing)
        {
            yield return null;
        }
        int builtCount = ParallelLength(indexes, rotations, blockTypes);
        for (int i = 0; i < builtCount; i++)
        {
            buildHandler.BuildObjectRemotely(indexes[i], rotations[i], (BlockType)blockTypes[i]);
        }
        int damagedCount = ParallelLength(damagedIndexes, damagedHealth, damagedHealth);
        for (int i = 0; i < damagedCount; i++)
        {
            buildHandler.DoDamageToBuiltObject(damagedIndexes[i], damagedHealth[i]);
        }
        int grayScaleCount = ParallelLength(grayScaleIndexes, grayScaleValues, grayScaleValues);
        for (int i = 0; i < grayScaleCount; i++)
        {
            MaterialDrainValue mat = MaterialDrainValue.GetMaterialDrainValue(grayScaleIndexes[i]);
            if (mat)
                mat.Drain(grayScaleValues[i]);
            else
                Debug.Log("no material drain value script found matching index: " + grayScaleIndexes[i]);
        }
    }
}
