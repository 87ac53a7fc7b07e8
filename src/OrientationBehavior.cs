/*
 * Lists orientation modes: look forward, look at a target, or none.
 */
using UnityEngine;



public enum OrientationBehavior
{
  LookForward,
  LookAtTarget,
  None
}
