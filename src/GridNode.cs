using UnityEngine;

/// <summary>
/// One cell of the build grid. index is its place in GridHandler's node list, the same on every
/// client.
/// </summary>
public class GridNode
{
    public int index;
    public Vector3 center;
    public GameObject block;    // The block built here, null while the node is free

    public GridNode(int _index, Vector3 _center)
    {
        index = _index;
        center = _center;
    }
}
