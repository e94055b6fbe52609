using UnityEngine;

/// <summary>
/// Shows a field in the inspector only while the variable named variableName holds the given
/// value (an int, or a bool). The drawing is left to the editor's property drawer.
/// </summary>
public class VariableToggle : PropertyAttribute
{
    public string variableName;
    public int intValue;
    public bool boolValue;

    public VariableToggle(string variableName, int value)
    {
        this.variableName = variableName;
        intValue = value;
    }

    public VariableToggle(string variableName, bool value)
    {
        this.variableName = variableName;
        boolValue = value;
    }
}
