/*
 * Outgoing message tagged "LOGINUP" that carries a username and password as plain serialized
 * fields; the constructor only copies the two strings.
 */
using Assets.Scripts.Network.Messages;
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class LoginCredentialsMessage : IGameMessage
    {
        public LoginCredentialsMessage(string name, string pass){
          username = name;
          password = pass;
        }

        
        public string username;
      
        public string password;

        public string type = "LOGINUP";
    }
}
