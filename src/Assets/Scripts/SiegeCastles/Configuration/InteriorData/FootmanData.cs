/*
 * Footman troop asset that adds nothing beyond the BaseTroopData fields.
 */
using UnityEngine;

namespace SiegeCastles
{
    [CreateAssetMenu]
    public class FootmanData : BaseTroopData
    {
    }
}
