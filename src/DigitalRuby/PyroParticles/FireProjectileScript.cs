/*
 * Declares a callback signature taking a fire projectile script and a collision position.
 */
using UnityEngine;
using DigitalRuby.PyroParticles;

namespace DigitalRuby.PyroParticles
{
	public delegate void FireProjectileCollisionDelegate(FireProjectileScript script, Vector3 pos);
}
