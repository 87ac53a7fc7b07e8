using System;

namespace Assets.Scripts.Network.Messages
{
    /// <summary>
    /// Payload of "login_result". Absent keys stay false, so gameEnabled defaults to false.
    /// </summary>
    [Serializable]
    public class LoginResMessage : IGameMessage
    {
        public bool succesfulLogin;
        public int highScore;
        public long currentGameVersion;
        public string updateDownloadURL;
        public string comments;
        public bool gameEnabled;
        public string notEnabledComments;
    }
}
