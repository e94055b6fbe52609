using UnityEngine;

/// <summary>
/// Sits on the camera, the first child of the Camera Pivot. Once given a target (the player being
/// spectated) it keeps the pivot on that target, so the camera follows it.
/// </summary>
public class BasicCameraBehaviour : MonoBehaviour
{
    private Transform target;

    void Update()
    {
        // One unit above the target's feet, the same height the player's own pivot uses.
        if (target)
            transform.parent.position = target.position + Vector3.up;
    }

    public void ChangeCameraTarget(Transform t)
    {
        target = t;
    }
}
