using System;
using UnityEngine;

/// <summary>
/// Marks an array indexed by an enum, so each element can be labelled with the enum's names.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class NamedArrayElementsAttribute : PropertyAttribute {
	public readonly Type EnumType;

	public NamedArrayElementsAttribute(Type enumType) {
		EnumType = enumType;
	}
}
