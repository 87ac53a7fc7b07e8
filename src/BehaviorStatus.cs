/*
 * Lists the states a behavior can report, from idle to restarting.
 */
using UnityEngine;



  public enum BehaviorStatus
  {
    Idle,
    Running,
    Terminating,
    InEvent,
    Restarting,
  }
