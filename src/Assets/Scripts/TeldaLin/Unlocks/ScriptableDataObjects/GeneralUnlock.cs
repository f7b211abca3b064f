/*
 * Asset pairing an Unlock value with a requirements asset. TestRequirements delegates to that
 * asset, so Requirements must be assigned.
 */
using UnityEngine;

#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class GeneralUnlock : ScriptableObject
    {
        public Unlock Unlock;
        public UnlockRequirementsBase Requirements;

        public bool TestRequirements()
        {
            return Requirements.RequirementsMet();
        }
    }
}
