/*
 * Builds the "LOGIN" request, which names the player, the role wanted and whether the opponent is
 * the AI. The plain constructor defaults to any role against a live player. The two factories map
 * the enum to the same uppercase strings and differ only in the AI flag. isDebug is not set by any
 * constructor and stays false unless the caller sets it after construction.
 */
using Assets.Scripts.Network.Messages;
using System;

namespace Assets.Scripts.Network.Messages
{
    [Serializable]
    public class LoginMessage : IGameMessage
    {
        public LoginMessage(string name)
        {
            this.name = name;
            playingAgainstAi = false;
            desiredPlayMode = "EITHER";
        }

        public static LoginMessage LoginMessageLivePlay(string name, RequestedPlayerMode playMode) {
            var outMessage = new LoginMessage(name);
            outMessage.playingAgainstAi = false;
            // A value outside the three cases leaves the constructor's "EITHER" in place.
            switch(playMode) {
                case RequestedPlayerMode.ATTACKER:
                    outMessage.desiredPlayMode = "ATTACKER";
                    break;
                case RequestedPlayerMode.DEFENDER:
                    outMessage.desiredPlayMode = "DEFENDER";
                    break;
                case RequestedPlayerMode.EITHER:
                    outMessage.desiredPlayMode = "EITHER";
                    break;

            }
            return outMessage;

        }

        public static LoginMessage LoginMessageSinglePlayerMode(string name, RequestedPlayerMode playMode) {
            var outMessage = new LoginMessage(name);
            switch(playMode) {
                case RequestedPlayerMode.ATTACKER:
                    outMessage.desiredPlayMode = "ATTACKER";
                    break;
                case RequestedPlayerMode.DEFENDER:
                    outMessage.desiredPlayMode = "DEFENDER";
                    break;
                case RequestedPlayerMode.EITHER:
                    outMessage.desiredPlayMode = "EITHER";
                    break;

            }
            // Set after the switch, so single-player requests always go out with playingAgainstAi
            // true.
            outMessage.playingAgainstAi = true;
            return outMessage;

        }

      

        public string type = "LOGIN";
        public string name;
        public string desiredPlayMode;
        public bool playingAgainstAi;
        public enum RequestedPlayerMode { ATTACKER, DEFENDER, EITHER };
        public bool isDebug;
    }
}
