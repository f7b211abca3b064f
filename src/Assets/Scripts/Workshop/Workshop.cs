/*
 * Raises the static Disabled event whenever this workshop object is disabled.
 */
using System;
using UnityEngine;

namespace SiegeCastles
{
    public class Workshop : MonoBehaviour
    {
        public static Action Disabled;

        void OnDisable()
        {
            Disabled?.Invoke();
        }
    }
}
