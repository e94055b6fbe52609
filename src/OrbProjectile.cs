/*
 * Each frame applies a fresh random rotation of 0 to 359 degrees about every axis, making the orb
 * tumble.
 */
using Photon.Pun;
using UnityEngine;

public class OrbProjectile : Projectile
{
    void Update()
    {
        float rx = Random.Range(0, 360);
        float ry = Random.Range(0, 360);
        float rz = Random.Range(0, 360);
        transform.Rotate(new Vector3(rx, ry, rz));
    }
}
