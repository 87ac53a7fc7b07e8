/*
 * Lists the stages of an event's lifecycle, from instantiation to finished.
 */
using UnityEngine;



  public enum EventStatus
  {
    Instantiated,
    Initializing,
    Pending,
    Running,
    Terminating,
    Detaching,
    Finished
  }
