using Photon.Pun;
using UnityEngine;

/// <summary>
/// Building for the local player while it is in build mode: Alpha1/2/3 choose a Floor, Wall or
/// Ramp (components on this object), the scroll wheel turns it by 90 degrees, and its gizmo sits on
/// the grid node the centre of the screen points at.
/// </summary>
public class BuildHandler : MonoBehaviour
{
    public GridHandler gridHandler;

    private Floor floor;
    private Wall wall;
    private Ramp ramp;

    private Block currentBlock;
    private Transform gizmo;
    private GridNode gridNode;          // The node aimed at, where a build goes
    private float blockRotation = 0;
    private PlayerBase localPlayer;

    void Awake()
    {
        if (!gridHandler)
            gridHandler = FindObjectOfType<GridHandler>();

        floor = GetComponent<Floor>();
        wall = GetComponent<Wall>();
        ramp = GetComponent<Ramp>();
        floor.grid = wall.grid = ramp.grid = gridHandler;

        ChooseBlock(floor);
    }

    /// <summary>
    /// Returns false, with the gizmo hidden, unless the local player is in build mode and the grid
    /// is ready; otherwise reads the block choice and turn and aims the gizmo.
    /// </summary>
    public bool UpdateBuildHandling()
    {
        if (!localPlayer)
            localPlayer = GetLocalPlayer();

        if (!localPlayer || !localPlayer.IsInBuildMode() || !gridHandler.IsReady())
        {
            gizmo.gameObject.SetActive(false);
            return false;
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
            ChooseBlock(floor);
        else if (Input.GetKeyDown(KeyCode.Alpha2))
            ChooseBlock(wall);
        else if (Input.GetKeyDown(KeyCode.Alpha3))
            ChooseBlock(ramp);

        if (Input.GetAxisRaw("Mouse ScrollWheel") > 0)
            blockRotation = (blockRotation + 90) % 360;
        else if (Input.GetAxisRaw("Mouse ScrollWheel") < 0)
            blockRotation = (blockRotation + 270) % 360;

        // The node just in front of whatever the centre of the screen points at.
        Ray ray = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        RaycastHit hit;
        gridNode = Physics.Raycast(ray, out hit) ? gridHandler.GetGridNode(hit.point - ray.direction * 0.1f) : null;

        gizmo.gameObject.SetActive(gridNode != null);
        if (gridNode != null)
        {
            gizmo.position = gridNode.center;
            gizmo.eulerAngles = new Vector3(0, blockRotation, 0);
        }
        return true;
    }

    /// <summary>
    /// Builds the current block on the aimed node if it may go there and the player has the
    /// energy for it, which is then taken. Returns whether it built.
    /// </summary>
    public bool OnBuildInput()
    {
        if (gridNode == null || !currentBlock.Validate(gridNode, gizmo) || !localPlayer.buildEnergies.HasEnoughEnergy(currentBlock.coasts))
            return false;

        localPlayer.buildEnergies.SubtractFromList(currentBlock.coasts);
        BuildBlock(currentBlock, gridNode, blockRotation);
        return true;
    }

    public GridNode GetGridNode()
    {
        return gridNode;
    }

    public Block GetCurrentBlock()
    {
        return currentBlock;
    }

    public float GetRotation()
    {
        return blockRotation;
    }

    /// <summary>
    /// Another player's build: no energy is taken.
    /// </summary>
    public void BuildObjectRemotely(int index, float rotation, BlockType type)
    {
        BuildBlock(GetBlock(type), gridHandler.GetGridNode(index), rotation);
    }

    public void DoDamageToBuiltObject(int index, float damage)
    {
        // The block may be gone here already.
        GameObject block = gridHandler.GetGridNode(index).block;
        if (block)
            block.GetComponent<BlockHealth>().SetHealth(damage);
    }

    private void BuildBlock(Block block, GridNode node, float rotation)
    {
        block.CreateBlock(node, Quaternion.Euler(0, rotation, 0));
        block.createdBlock.GetComponent<BlockHealth>().gridNode = node;
    }

    private Block GetBlock(BlockType type)
    {
        if (type == BlockType.Floor)
            return floor;
        if (type == BlockType.Wall)
            return wall;
        return ramp;
    }

    private void ChooseBlock(Block block)
    {
        currentBlock = block;
        if (gizmo)
            Destroy(gizmo.gameObject);
        gizmo = Instantiate(block.blockGizmo).transform;
    }

    private PlayerBase GetLocalPlayer()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in players)
        {
            PhotonView view = player.GetComponent<PhotonView>();
            if (!view || view.IsMine || !PhotonNetwork.IsConnected)
                return player.GetComponent<PlayerBase>();
        }
        return null;
    }
}
