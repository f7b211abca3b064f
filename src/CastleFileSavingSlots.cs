using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// This scriptable objects are used to keep track of all preset castle blueprints.
    /// Every castle blueprint is saved in a .txt extension and kept in resource folder
    /// which this scriptable object reads from.
    /// </summary>
    [CreateAssetMenu]
    public class CastleFileSavingSlots : ScriptableObject
    {
        // Each string is the filename of a saved castle blueprint
        // Important: EDIT THE FILENAMES MANUALLY
        public string[] CastleBlueprints = new string[10];//Reserve slots for savings
    }
}
