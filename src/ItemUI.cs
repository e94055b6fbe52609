using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pickup prompt. An item in reach hands itself over through AssignUIWand or AssignUIPotion;
/// the prompt panel shows while displayObj is set, and the items clear it when picked up or left.
/// </summary>
public class ItemUI : MonoBehaviour
{
    [HideInInspector] public GameObject displayObj;   // The item the prompt is about, null for none

    public GameObject prompt;                        // Child panel holding the texts
    public Text itemNameText;
    public Text itemStatsText;

    void Update()
    {
        prompt.SetActive(displayObj != null);
    }

    public void AssignUIWand(WandScript wandScript)
    {
        Wand wand = wandScript.wand;
        displayObj = wandScript.gameObject;
        SetTexts(wand.rarity + " " + (wand.subType == WandSubType.None ? "" : wand.subType + " ") + wand.type + " Wand",
            "Damage: " + wand.damage + "\nSpeed: " + wand.spellSpeed, wand.iconColor);
    }

    public void AssignUIPotion(PotionScript potionScript)
    {
        Potion potion = potionScript.potion;
        displayObj = potionScript.gameObject;
        SetTexts(potion.size + " " + potion.type + " Potion",
            "Value: " + potion.value + "\nStack: " + potionScript.stackNumber + " / " + potion.maxStackNumber, potion.iconColor);
    }

    private void SetTexts(string itemName, string itemStats, Color color)
    {
        itemNameText.text = itemName;
        itemStatsText.text = itemStats;
        itemNameText.color = color;
        itemStatsText.color = color;
    }
}
