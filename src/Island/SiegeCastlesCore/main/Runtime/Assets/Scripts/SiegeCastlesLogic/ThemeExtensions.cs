/*
 * IsValid accepts underlying values from 0 through the name count minus two; GetRandomTheme yields
 * value 0 or 1, because Random.Range's integer maximum is exclusive.
 */
using System;
using UnityEngine;

namespace SiegeCastles{

    public static class IslandThemeExtensions{

		public static bool IsValid(this IslandTheme theme) => (int)theme >= 0 && (int)theme <= (Enum.GetNames(typeof(IslandTheme)).Length - 2); //minus unknown and tutorial themes
		public static IslandTheme GetRandomTheme(this IslandTheme theme) => (IslandTheme)UnityEngine.Random.Range(0, 2);
	}

}
