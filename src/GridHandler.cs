using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The build grid: cells of cellSize filling a box of size over the play area, with this object's
/// position as its lowest corner. Nodes are made in the same order on every client, so an index
/// names the same node everywhere.
/// </summary>
public class GridHandler : MonoBehaviour
{
    public static bool initializing = false;

    public Vector3 size = new Vector3(1200, 60, 1200);
    public float cellSize = 5f;

    private List<GridNode> nodes = null;
    private int countX, countY, countZ;

    /// <summary>
    /// Builds the grid a layer per frame. In a room the local player reads as not READY until it
    /// is done.
    /// </summary>
    public IEnumerator InitializeGrid()
    {
        initializing = true;
        SetReady(false);

        countX = Mathf.FloorToInt(size.x / cellSize);
        countY = Mathf.FloorToInt(size.y / cellSize);
        countZ = Mathf.FloorToInt(size.z / cellSize);
        nodes = new List<GridNode>(countX * countY * countZ);

        for (int y = 0; y < countY; y++)
        {
            for (int z = 0; z < countZ; z++)
                for (int x = 0; x < countX; x++)
                    nodes.Add(new GridNode(nodes.Count, transform.position + new Vector3(x + 0.5f, y + 0.5f, z + 0.5f) * cellSize));
            yield return null;
        }

        initializing = false;
        SetReady(true);
    }

    public bool IsReady()
    {
        return !initializing && nodes != null;
    }

    public GridNode GetGridNode(int index)
    {
        return nodes[index];
    }

    /// <summary>
    /// The node whose cell holds point, or null outside the grid.
    /// </summary>
    public GridNode GetGridNode(Vector3 point)
    {
        Vector3 cell = (point - transform.position) / cellSize;
        int x = Mathf.FloorToInt(cell.x), y = Mathf.FloorToInt(cell.y), z = Mathf.FloorToInt(cell.z);
        if (x < 0 || y < 0 || z < 0 || x >= countX || y >= countY || z >= countZ)
            return null;
        return nodes[x + countX * (z + countZ * y)];
    }

    private void SetReady(bool ready)
    {
        if (PhotonNetwork.InRoom)
        {
            Hashtable hash = new Hashtable
            {
                { "READY", ready }
            };
            PhotonNetwork.LocalPlayer.SetCustomProperties(hash);
        }
    }
}
