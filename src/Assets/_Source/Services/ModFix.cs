namespace SiegeCastles
{
    /// <summary>
    /// Modulo that wraps negative numbers around (C#'s % keeps the sign): Mod(-1, 5) == 4.
    /// </summary>
    public static class ModFix
    {
        public static int Mod(int value, int modulus)
        {
            int result = value % modulus;
            return result < 0 ? result + modulus : result;
        }
    }
}
