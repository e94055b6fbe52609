using UnityEngine;

/// <summary>
/// Sits on the root of a built block. Hits wear it down; at 0 the block is gone and its node free
/// again.
/// </summary>
public class BlockHealth : MonoBehaviour
{
    [HideInInspector] public GridNode gridNode;   // Set by BuildHandler when the block is built
    public float health = 100f;

    public void SetHealth(float damage)
    {
        health -= damage;
        if (health <= 0)
        {
            gridNode.block = null;
            Destroy(gameObject);
        }
    }
}
