namespace SiegeCastles
{
    // Trooper uses the int as the x scale and the sign of the walking velocity.
    public enum AttackDirection
    {
        LeftToRight = 1,
        RightToLeft = -1,
    }
}
