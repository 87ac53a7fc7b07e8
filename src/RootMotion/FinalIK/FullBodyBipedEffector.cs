using UnityEngine;

namespace RootMotion.FinalIK
{

	/// <summary>
	/// Effector locations for the FullBodyBipedIK.
	/// </summary>
	[System.Serializable]
	public enum FullBodyBipedEffector
	{
		/// <summary>
		/// Body is 0; the other effectors run from 1 to 8 in fixed order.
		/// </summary>
		Body = 0,
		LeftShoulder = 1,
		RightShoulder = 2,
		LeftThigh = 3,
		RightThigh = 4,
		LeftHand = 5,
		RightHand = 6,
		LeftFoot = 7,
		RightFoot = 8
	}
}
