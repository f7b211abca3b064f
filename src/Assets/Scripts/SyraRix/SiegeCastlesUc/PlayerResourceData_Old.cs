/*
 * Serializable record of five integer resource counts, with Gems kept as a stored field.
 */
namespace SiegeCastles
{
    using System;

    [System.Serializable]
    public class PlayerResourceData_Old
    {
        public int SpiritPoints;

        public int ChestPoints;

        public int Experience;

        public int Gems;

        public int Gold;
    }
}
