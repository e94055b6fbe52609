using UnityEngine;

/// <summary>
/// A flat floor (or ceiling) block.
/// </summary>
public class Floor : Block
{
    void Awake()
    {
        blockType = BlockType.Floor;
    }

    /// <summary>
    /// A node holds one block, so a node that already has one is refused.
    /// </summary>
    public override bool Validate(GridNode gridNode, Transform gizmo)
    {
        return gridNode.block == null;
    }
}
