using UnityEngine;
using TreeSharpPlus;
using myNameSpace;

/// <summary>
/// Empty component with no fields or methods; attaching it adds nothing.
/// </summary>
public class GuardBehaviorTree : MonoBehaviour {
}
