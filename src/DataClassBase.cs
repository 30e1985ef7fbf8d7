/*
 * ScriptableObject base holding only a public integer data version field.
 */
using UnityEngine;

public class DataClassBase : ScriptableObject {
	public int	DATA_VERSION;
}
