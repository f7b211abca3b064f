/*
 * A non-generic Sprite variant of RandomObjectList that the asset menu can create.
 */
using UnityEngine;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    [CreateAssetMenu]
    public class SpriteList : RandomObjectList<Sprite>{ }
}
