using Photon.Pun;
using UnityEngine;
using Photon.Realtime;
using Photon.Pun.UtilityScripts;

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
