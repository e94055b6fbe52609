using System.Collections;
using UnityEngine;

/// <summary>
/// The mark shown over the crosshair when this player's shot hits. The marker is a child, so this
/// object stays active for its tag to be found.
/// </summary>
public class HitMarker : MonoBehaviour
{
    public GameObject marker;

    void Awake()
    {
        marker.SetActive(false);
    }

    public IEnumerator Activate()
    {
        marker.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        marker.SetActive(false);
    }
}
