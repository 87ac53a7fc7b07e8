/*
 * Declares an empty MonoBehaviour that adds no behaviour to its GameObject.
 */
using UnityEngine;
using TreeSharpPlus;

public class StoryBehavior : MonoBehaviour {
}
