using UnityEngine;

namespace RootMotion.FinalIK
{
	
	/// <summary>
	/// The chains of FullBodyBipedIK.
	/// </summary>
	[System.Serializable]
	public enum FullBodyBipedChain
	{ 
		/// <summary>
		/// Values 0 to 3 are explicit, so casts to int stay stable.
		/// </summary>
		LeftArm = 0,
		RightArm = 1,
		LeftLeg = 2,
		RightLeg = 3
	}
}
