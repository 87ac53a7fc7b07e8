/*
 * Defines a contract for reacting to a collision involving a game object.
 */
using UnityEngine;

namespace DigitalRuby.PyroParticles
{
	public interface ICollisionHandler
	{
		void HandleCollision(GameObject obj, Collision c);
	}
}
