namespace SiegeCastles
{
    // The names are used as Animator bool parameter names (ToString).
    public enum AnimationParameters
    {
        ActivateTap,
        ActivateDrag,
    }
}
