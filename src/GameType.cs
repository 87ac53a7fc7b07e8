/*
 * Lists the game modes: debug, single-player and multiplayer.
 */
using UnityEngine;

public enum GameType
{
  DEBUG,
  SINGLEPLAYER,
  MULTIPLAYER
}
