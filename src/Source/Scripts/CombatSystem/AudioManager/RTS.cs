namespace SiegeCastles.RTS
{
    /// <summary>
    /// Holds the SiegeCastles.RTS namespace that AudioManager imports; nothing in it is used.
    /// </summary>
    public static class RTSAudio
    {
    }
}
