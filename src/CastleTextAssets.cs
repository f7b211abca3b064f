/*
 * Stores castle layout text assets in inspector-filled groups: general, tutorial and debug arrays,
 * plus single player-first, player-intro and enemy-intro castles. Callers get them by index or
 * directly.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class CastleTextAssets : ScriptableObject
    {
        public TextAsset[] CastleAssets;

        public TextAsset[] TutorialCastles;

        public TextAsset[] DebugCastles;

        public TextAsset PlayerFirstCastle;

        public TextAsset PlayerIntroCastle;

        public TextAsset EnemyIntroCastle;

        public TextAsset GetSpecificCastle(int index)
        {
            // The index goes straight into the array without wrapping or clamping, so any value
            // outside 0 to Length-1 throws IndexOutOfRangeException.
            return CastleAssets[index];
        }

        public TextAsset GetSpecificDebugCastle(int castleIndex)
        {
            return DebugCastles[castleIndex];
        }

        public TextAsset GetPlayerFirstCastle()
        {
            return PlayerFirstCastle;
        }

        public TextAsset GetPlayerIntroCastle()
        {
            return PlayerIntroCastle;
        }

        public TextAsset GetEnemyIntroCastle()
        {
            return EnemyIntroCastle;
        }

        public TextAsset GetTutorialCastle(int index)
        {
            return TutorialCastles[index];
        }
    }
}
