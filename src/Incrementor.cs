using UnityEngine;

/// <summary>
/// Draws a float in the inspector under label with buttons that step it by the amounts held in
/// the float array named arrayName; isRotation marks a rotation in degrees. The drawing is left to
/// the editor's property drawer.
/// </summary>
public class Incrementor : PropertyAttribute
{
    public string arrayName;
    public string label;
    public bool isRotation;

    public Incrementor(string arrayName, string label, bool isRotation)
    {
        this.arrayName = arrayName;
        this.label = label;
        this.isRotation = isRotation;
    }
}
