using UnityEngine;
using UnityEngine.UI;

public class BuildWandRandomizer : MonoBehaviour
{
    private float h;
    private Color startColor;
    private Color randomColor;

    [HideInInspector]
    public static bool isActive = false;
    private Material buildWandMat;

    [VariableToggle("displayImage", false)]
    public Image display;

    [ReadOnly]
    public bool displayImage;

    // Start is called before the first frame update
    void Start()
    {
        // isActive is static and shared by all wands; each Start resets it.
        isActive = false;
        buildWandMat = GetComponent<MeshRenderer>().material;
        h = 0f;
    }

    /// <summary>
    /// Updates the wand color for both the Build Wand and Destroy Wand.
    /// </summary>
    void Update()
    {
        // Non-builder wands cycle only while isActive is set. The Builder Wand cycles whenever its
        // renderer is shown.
        if((isActive && gameObject.tag != "Builder Wand") ||
            (GetComponent<MeshRenderer>().enabled && gameObject.tag == "Builder Wand"))
        {
            buildWandMat.SetColor("_EmissionColor", Color.HSVToRGB(h, 1, 1, true));
            if (display)
                display.color = Color.HSVToRGB(h, 1, 1, true);
            // The hue rises 0.0025 per frame, about 400 frames per full cycle, so the speed
            // depends on frame rate.
            if (h >= 1f)
            {
                h = 0f;
            }
            else
            {
                h += 0.0025f;
            }
        }        
    }
}
