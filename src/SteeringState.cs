/*
 * Lists the steering phases: stopped, navigating and arriving.
 */
using UnityEngine;



public enum SteeringState
{
  Stopped,
  Navigating,
  Arriving
}
