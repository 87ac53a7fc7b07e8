/*
 * Lists two orientation quality levels, low and high.
 */
using UnityEngine;



public enum OrientationQuality
{
  Low,
  High,
}
