/*
 * Abstract asset base for a single unlock condition, answered by RequirementsMet.
 */
using UnityEngine;

#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    public abstract class UnlockRequirementsBase : ScriptableObject
    {
        public abstract bool RequirementsMet();
    }
}
