using UnityEngine;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    /// <summary>
    /// Scriptable Object that can be used for setting the initial state of the game
    /// </summary>
    [CreateAssetMenu]
    public class StartingValues : ScriptableObject
    {
        #region Public Fields

        /// <summary>
        /// Every field is 0 on a new asset, so each starting value has to be set on the asset
        /// itself.
        /// </summary>
        public int PlayerLevel;

        public int PlayerExperience;

        public int BattlePoints;

        public int ChestPoints;

        public int Gems;

        public int Gold;

        public int Scrap;

        public int AmountOfCastleBlueprints;

        public int ActivateFirstTutorial;

        #endregion
    }
}
