using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inventory bar. Each item slot shows a copy of the item held in it and, for a stack, how
/// many it holds.
/// </summary>
public class ItemDisplays : MonoBehaviour
{
    public static ItemDisplays itemDisplay;

    [HideInInspector] public PlayerBase playerBase;    // The local player, set from its Awake

    public Transform[] slots;                         // Where each slot's copy sits
    public Text[] amountTexts;                        // Each slot's stack count

    private GameObject[] displays;

    void Awake()
    {
        itemDisplay = this;
        displays = new GameObject[slots.Length];
    }

    /// <summary>
    /// Shows item in the player's active slot: a copy of prefab in material (a potion's copy is
    /// coloured through its DisplayPotion mesh), with its count when it stacks.
    /// </summary>
    public void AssignItem(GameObject prefab, Material material, ItemScript item)
    {
        int slot = playerBase.activeItemNum;
        RemoveItem(slot);

        displays[slot] = Instantiate(prefab, slots[slot].position, slots[slot].rotation, slots[slot]);
        DisplayPotion displayPotion = displays[slot].GetComponent<DisplayPotion>();
        if (displayPotion)
            displayPotion.mesh.material = material;
        else
            displays[slot].GetComponent<MeshRenderer>().material = material;

        amountTexts[slot].text = item.stackable ? item.stackNumber.ToString() : "";
    }

    public void RemoveItem(int slot)
    {
        if (displays[slot])
            Destroy(displays[slot]);
        amountTexts[slot].text = "";
    }

    public void UpdateAmount(PotionScript potion)
    {
        amountTexts[playerBase.inventory.IndexOf(potion.gameObject)].text = potion.stackNumber.ToString();
    }
}
