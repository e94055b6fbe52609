using UnityEngine;

/// <summary>
/// Potion data. Most fields are overwritten by PotionScript.OnValidate from size, so only size and
/// type drive the rest.
/// </summary>
[System.Serializable]
public class Potion {
    [ReadOnly]
    public Color iconColor;

    public PotionSize size;

    [ReadOnly]
    public float value;

    [HideInInspector]
    public Rarity potionRarity;

    [HideInInspector]
    public PotionType type = PotionType.Health;

    [HideInInspector]
    public int maxStackNumber=1;
}

/// <summary>
/// The type/variation of potion
/// </summary>
[System.Serializable]
public enum PotionType
{
    Health,
    Shield
}

/// <summary>
/// The size/amplitude of potion
/// </summary>
[System.Serializable]
public enum PotionSize
{
    /// <summary>
    /// Declared smallest to largest; Mini is zero and the default.
    /// </summary>
    Mini,
    Quarter,
    Half,
    Full,
}
