/*
 * Names three animation layers as enum values: hand, body and face.
 */
using UnityEngine;



public enum AnimationLayer
{
  Hand,
  Body,
  Face
}
