/*
 * Exposes one MeshRenderer field, assigned in the Inspector or by other scripts.
 */
using UnityEngine;

public class DisplayPotion : MonoBehaviour
{
    public MeshRenderer mesh;
}
