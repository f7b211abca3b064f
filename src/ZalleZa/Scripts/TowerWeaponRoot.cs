/*
 * Holds one tower weapon's cooldown bar, power vector and selection indicator, which
 * TowerWeaponBase finds among its parents and toggles.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class TowerWeaponRoot : MonoBehaviour
    {
        public GameObject CoolDownBar;
        public SpriteRenderer CoolDownRadialFill;
        public GameObject PowerVector;
        public SpriteRenderer PowerVectorSRend;
        public SpriteList PowerVectorSprites;
        public GameObject SelectedIndicator;
    }
}
