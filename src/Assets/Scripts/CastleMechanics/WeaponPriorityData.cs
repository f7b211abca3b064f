/*
 * Pairs one weapon target with a priority; new instances default to Ignore.
 */
using System;
using UnityEngine;

namespace SiegeCastles
{
    [Serializable]
    public class WeaponPriorityData
    {
        public WeaponTarget WeaponTarget;
        public WeaponTargetPriority WeaponTargetPriority = WeaponTargetPriority.Ignore;
    }
}
