/*
 * Declares serializable float and integer min-max range structs, and a callback taking a swarm
 * script and a meteor.
 */
using System;
using UnityEngine;

namespace DigitalRuby.PyroParticles
{
	/// <summary>
	/// Serializable so Unity can show and save it in the inspector.
	/// </summary>
	[Serializable]
	public struct RangeOfFloats
	{
		/// <summary>Minimum value</summary>
		public float Minimum;

		/// <summary>Maximum value</summary>
		public float Maximum;
	}

	[Serializable]
	public struct RangeOfIntegers
	{
		/// <summary>Minimum value</summary>
		public int Minimum;

		/// <summary>Maximum value</summary>
		public int Maximum;
	}

	public delegate void MeteorSwarmCollisionDelegate(MeteorSwarmScript script, GameObject meteor);
}
