using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity saves it and shows it inline in the WandScript inspector.
/// </summary>
[Serializable]
public class Wand
{
    /// <summary>
    /// Cosmetics
    /// </summary>
    /// 
    [ReadOnly]
    public Color iconColor;

    public WandType type;
    public WandSubType subType;
    public Rarity rarity;

    /// <summary>
    /// Spell Behavior
    /// </summary>
    [HideInInspector]
    public int range;
    [HideInInspector]
    public int spellNum;
    [HideInInspector]
    public Color spellColor;

    public Color aura1Color;
    [VariableToggle("auraCount", 2)]
    public Color aura2Color;
    [VariableToggle("auraCount", 3)]
    public Color aura3Color;
    
    [HideInInspector]
    public Transform aura1, aura2, aura3;

    [HideInInspector]
    public float castCost;
    [HideInInspector]
    public float chargeCost;
    [HideInInspector]
    public float chargeRate;

    // IMPORTANT FOR DATA SYSTEM
    /// <summary>
    /// For randomization, calculation purposes. The float variables to base the values off of for randomization...Allow us to keep the original values of rarity +damage, etc even upon editor changes / editing... therefore allow us to scale
    /// </summary>
    [HideInInspector]
    public float baseDamage;
    [HideInInspector]
    public float maxDamage;
    [HideInInspector]
    public float baseSpeed;
    [HideInInspector]
    public float maxSpeed;
    [HideInInspector]
    public float minSpeed;  // ^min is there just in case we have min values for base.. like as primary stat

    /// <summary>
    /// Active damage / speed values to be used for calculations based off of the min and max based on rarity
    /// </summary> 
    [ReadOnly]
    public float damage;
    [ReadOnly]
    public float spellSpeed;
}

/// <summary>
/// The main type of wand
/// </summary>
[System.Serializable]
public enum WandType { Scatter, Burst, Beam, Orb }

/// <summary>
/// The subtype/variation of wand
/// </summary>
[System.Serializable]
public enum WandSubType { None, Auto, Charged }

/// <summary>
/// The rarity of the wand
/// </summary>
[System.Serializable]
public enum Rarity { Basic, Normal, Unique, Super, Extraordinary }
