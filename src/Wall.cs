using UnityEngine;

/// <summary>
/// A wall block.
/// </summary>
public class Wall : Block
{
    void Awake()
    {
        blockType = BlockType.Wall;
    }

    /// <summary>
    /// A node holds one block, so a node that already has one is refused.
    /// </summary>
    public override bool Validate(GridNode gridNode, Transform gizmo)
    {
        return gridNode.block == null;
    }
}
