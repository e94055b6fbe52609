/*
 * Abstract base for placeable blocks: subclasses implement Validate for a grid node and gizmo, and
 * CreateBlock spawns the object.
 */
using UnityEngine;

public abstract class Block : MonoBehaviour
{
    public GameObject blockObject;
    public GameObject blockGizmo;
    public int coasts = 0;
    public GridHandler grid;
    public BlockType blockType;

    [HideInInspector]
    public GameObject createdBlock;

    [HideInInspector]
    public int directions;

    public abstract bool Validate(GridNode gridNode, Transform gizmo);

    public virtual void CreateBlock(GridNode node, Quaternion rotation)
    {
        createdBlock = Instantiate(blockObject, node.center, rotation);
        // Stores the spawned instance on the node as well as in createdBlock.
        node.block = createdBlock;
    }
}
