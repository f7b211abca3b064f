/*
 * Links a shield object back to the ArcaneBubble that owns it.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class ArcaneBubbleShield : MonoBehaviour
 {
  public ArcaneBubble ArcaneBubble;
 }
}
