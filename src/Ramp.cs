using UnityEngine;

/// <summary>
/// A ramp block, sloping up one side of its node.
/// </summary>
public class Ramp : Block
{
    void Awake()
    {
        blockType = BlockType.Ramp;
    }

    /// <summary>
    /// A node holds one block, so a node that already has one is refused.
    /// </summary>
    public override bool Validate(GridNode gridNode, Transform gizmo)
    {
        return gridNode.block == null;
    }
}
