namespace Assets.Scripts.Network.Messages
{
    /// <summary>
    /// Every message sent to or received from the game server.
    /// </summary>
    public interface IGameMessage
    {
    }
}
