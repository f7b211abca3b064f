/*
 * Asset holding two arrays of name parts; a random name joins one random entry from each with a
 * space.
 */
using System;
using UnityEngine;

namespace SiegeCastles
{
	[CreateAssetMenu]
	public class NameGenerator : ScriptableObject
	{
		[SerializeField] private string[] _namesPart1 = new string[0];
		[SerializeField] private string[] _namesPart2 = new string[0];


		public string GetRandomName()
		{
			// The integer Random.Range excludes its max, so each index stays in range; an empty
			// array gives index 0, and indexing it throws.
			return _namesPart1[UnityEngine.Random.Range(0, _namesPart1.Length)] + " " +
			       _namesPart2[UnityEngine.Random.Range(0, _namesPart2.Length)];
		}

		public void GetNames(out string[] firstNames, out string[] lastNames)
		{
			firstNames = _namesPart1;
			lastNames = _namesPart2;
		}
	}
}
