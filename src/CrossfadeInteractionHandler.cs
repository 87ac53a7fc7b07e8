/*
 * Declares a callback signature carrying the sender, an IK effector and an interaction object.
 */
using UnityEngine;
using RootMotion.FinalIK;



public delegate void CrossfadeInteractionEvent(CrossfadeInteractionHandler sender, FullBodyBipedEffector effectorType, InteractionObject interactionObject);
