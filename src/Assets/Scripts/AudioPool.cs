/*
 * Pool of RandomAudioClip components that adds nothing to GenericComponentPool.
 */
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class AudioPool :  GenericComponentPool<RandomAudioClip>
    {
    }
}
