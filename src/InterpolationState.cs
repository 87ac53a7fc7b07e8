using UnityEngine;



  /*
   * Defines the states for interpolation filters.
   * */
  public enum InterpolationState
  {
    Min,
    Max,
    /// <summary>
    /// ToMin and ToMax sit between the two end states Min and Max.
    /// </summary>
    ToMin,
    ToMax
  }
