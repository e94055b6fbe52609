using UnityEngine;

/// <summary>
/// Shows a field in the inspector without letting it be edited. The drawing is left to the
/// editor's property drawer.
/// </summary>
public class ReadOnly : PropertyAttribute
{
}
