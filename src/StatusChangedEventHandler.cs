/*
 * Declares a callback signature reporting a behavior event's new status.
 */
using UnityEngine;



  public delegate void StatusChangedEventHandler(BehaviorEvent sender, EventStatus newStatus);
