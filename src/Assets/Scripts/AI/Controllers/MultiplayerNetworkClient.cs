/*
 * Declares callback signatures for a connection result, with an error flag, and for a received
 * game message.
 */
using UnityEngine;
using System.Net.Sockets;
using Assets.Scripts.Network.Messages;

namespace Assets.Scripts.AI.Controllers
{
  public delegate void OnConnectEvent(bool error);
  public delegate void OnMessageEvent(IGameMessage message);
}
