namespace SiegeCastles
{
    // The int value is the Key of the player's timer on the game server.
    public enum PlayerServerTimers
    {
        Gauntlet = 1,
    }
}
