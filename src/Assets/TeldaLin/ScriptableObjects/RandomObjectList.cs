/*
 * Serialized asset array with a uniform random pick, where the int Random.Range excludes its upper
 * bound, and direct indexing; empty arrays or bad indices throw.
 */
using UnityEngine;
#pragma warning disable 0108, 0109
namespace SiegeCastles
{
    public class RandomObjectList<T> : ScriptableObject
    {
        [SerializeField] private T[] _assets;

        public T GetRandom()
        {
            return _assets[Random.Range(0, _assets.Length)];
        }

        public T GetByIndex(int index)
        {
            return _assets[index];
        }
    }
}
