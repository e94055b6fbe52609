using UnityEngine;

/// <summary>
/// Draws a bool in the inspector as a button with the given label that sets it. The drawing is
/// left to the editor's property drawer.
/// </summary>
public class BoolToButton : PropertyAttribute
{
    public string buttonName;

    public BoolToButton(string buttonName)
    {
        this.buttonName = buttonName;
    }
}
