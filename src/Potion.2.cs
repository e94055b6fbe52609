using Photon.Pun;
using UnityEngine;
using Photon.Realtime;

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
