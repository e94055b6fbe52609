/*
 * Declares a Projectile subtype with no members of its own, so it behaves exactly as Projectile.
 */
using UnityEngine;

public class ScatterProjectile : Projectile {
	
}
