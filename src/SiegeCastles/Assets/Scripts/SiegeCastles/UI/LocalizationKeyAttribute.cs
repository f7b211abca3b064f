/*
 * An empty marker for fields, one per field, derived from Unity's PropertyAttribute.
 */
using System;
using UnityEngine;

namespace SiegeCastles
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class LocalizationKeyAttribute : PropertyAttribute
	{
	}
}
