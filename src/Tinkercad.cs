using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

[PrimaryObject]
public class Tinkercad : MonoBehaviour
{
    [HideInInspector] public Material colorChangeMat;
    public Color color1;
    [VariableToggle("totalMats", 2)] public Color color2;
    [VariableToggle("totalMats", 3)] public Color color3;
    [VariableToggle("totalMats", 4)] public Color color4;
    [VariableToggle("totalMats", 5)] public Color color5;
    [VariableToggle("totalMats", 6)] public Color color6;
    [VariableToggle("totalMats", 7)] public Color color7;
    [VariableToggle("totalMats", 8)] public Color color8;
    [VariableToggle("totalMats", 9)] public Color color9;
    [VariableToggle("totalMats", 10)] public Color color10;
    [VariableToggle("totalMats", 11)] public Color color11;
    [VariableToggle("totalMats", 12)] public Color color12;
    [VariableToggle("totalMats", 13)] public Color color13;
    [VariableToggle("totalMats", 14)] public Color color14;
    [VariableToggle("totalMats", 15)] public Color color15;
    [VariableToggle("totalMats", 16)] public Color color16;
    [VariableToggle("totalMats", 17)] public Color color17;
    [VariableToggle("totalMats", 18)] public Color color18;
    [VariableToggle("totalMats", 19)] public Color color19;
    [VariableToggle("totalMats", 20)] public Color color20;
    [HideInInspector] public List<Color> totalColors;
    [HideInInspector] public MeshRenderer[] rends;
    public bool reset = false;
    public bool hiddenChildren = true;
    bool rotated = false;
    int children = 0;

    [HideInInspector] public bool getColors = false;
    [HideInInspector] public bool setColors = false;

    [HideInInspector] public int totalMats = 1;
    public bool canDrain = true;

    #region Functions
    void Awake()
    {
        TinkerIt();
        PrepAndSet();
    }

    void OnValidate()
    {
        if (gameObject.activeInHierarchy)
        {
            TinkerIt();
            PrepAndSet();
            DrainCheck();
        }
        HideYoKids();
    }

    private void TinkerIt()
    {
        if (transform.childCount != children || reset)
        {
            if (transform.childCount != 0)
            {
                children = 0;
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).localEulerAngles = new Vector3(-90, 0, 0);
                    if (!transform.GetChild(i).gameObject.GetComponent<Collider>() && transform.GetChild(i).gameObject.GetComponent<MeshRenderer>())
                    {
                        transform.GetChild(i).gameObject.AddComponent<MeshCollider>();
                    }
                    children++;
                }
            }
        }
        reset = false;
    }
    private void PrepAndSet()
    {
        rends = this.transform.GetComponentsInChildren<MeshRenderer>();
        if (rends.Length <= 0)
        {
            Debug.LogError("The" + gameObject.name + " does not have any children with a Mesh Renderer. The Tinkercad script will not work without Mesh Renderers. Please remove this script from the GameObject.");
        }
        totalMats = rends.Length;
        GetColorChangerMat();
        if (!colorChangeMat)
        {
            setColors = false;
            return;
        }
        else
        {
            setColors = true;
            if (setColors)
            {
                if (totalMats <= 20)
                {
                    for (int i = 0; i < totalMats; i++)
                    {
                        if (rends[i].sharedMaterial.name != "ColorChangerMat")
                        {
                            GetSpecificColor(i);
                            if (colorChangeMat)
                            {
                                rends[i].sharedMaterial = colorChangeMat;
                            }
                        }
                    }
                    ChangeColors();
                }
                else if (totalMats > 20)
                {
                    Debug.LogError("The " + gameObject.name
                    + " has too many materials on its children, so the Tinkercad script will not work. Please remove this script from the GameObject.");
                }
            }
        }
    }

    /// <summary>
    /// Adds a material drain value script if one has not been created.
    /// </summary>
    private void DrainCheck()
    {
        if (canDrain && !gameObject.GetComponent<MaterialDrainValue>())
        {
            gameObject.AddComponent<MaterialDrainValue>();
        }
        else if (!canDrain && gameObject.GetComponent<MaterialDrainValue>())
        {
#if UNITY_EDITOR
            EditorApplication.delayCall += () =>
            {
                DestroyImmediate(gameObject.GetComponent<MaterialDrainValue>());
            };
#endif
        }
    }

    /// <summary>
    /// Sets the inspector variable colors to that of ones in the meshRenderer
    /// </summary>
    /// <param name="i"></param>
    void GetSpecificColor(int i)
    {
        if (i > 19)
        {
            return;
        }
        if (i == 0)
        {
            color1 = rends[i].sharedMaterial.color;
        }
        else if (i == 1)
        {
            color2 = rends[i].sharedMaterial.color;
        }
        else if (i == 2)
        {
            color3 = rends[i].sharedMaterial.color;
        }
        else if (i == 3)
        {
            color4 = rends[i].sharedMaterial.color;
        }
        else if (i == 4)
        {
            color5 = rends[i].sharedMaterial.color;
        }
        else if (i == 5)
        {
            color6 = rends[i].sharedMaterial.color;
        }
        else if (i == 6)
        {
            color7 = rends[i].sharedMaterial.color;
        }
        else if (i == 7)
        {
            color8 = rends[i].sharedMaterial.color;
        }
        else if (i == 8)
        {
            color9 = rends[i].sharedMaterial.color;
        }
        else if (i == 9)
        {
            color10 = rends[i].sharedMaterial.color;
        }
        else if (i == 10)
        {
            color11 = rends[i].sharedMaterial.color;
        }
        else if (i == 11)
        {
            color12 = rends[i].sharedMaterial.color;
        }
        else if (i == 12)
        {
            color13 = rends[i].sharedMaterial.color;
        }
        else if (i == 13)
        {
            color14 = rends[i].sharedMaterial.color;
        }
        else if (i == 14)
        {
            color15 = rends[i].sharedMaterial.color;
        }
        else if (i == 15)
        {
            color16 = rends[i].sharedMaterial.color;
        }
        else if (i == 16)
        {
            color17 = rends[i].sharedMaterial.color;
        }
        else if (i == 17)
        {
            color18 = rends[i].sharedMaterial.color;
        }
        else if (i == 18)
        {
            color19 = rends[i].sharedMaterial.color;
        }
        else if (i == 19)
        {
            color20 = rends[i].sharedMaterial.color;
        }
    }

    /// <summary>
    /// Changes the colors of the colorChangerMat on the mesh renderer
    /// </summary>
    private void ChangeColors()
    {
        totalColors = new List<Color>();
        totalColors.Clear();
        for (int i = 0; i < totalMats; i++)
        {
            MaterialPropertyBlock color = new MaterialPropertyBlock();
            rends[i].GetPropertyBlock(color, 0);
            if (i == 0)
            {
                color.SetColor("_Color", color1);
                totalColors.Add(color1);
            }
            else if (i == 1)
            {
                color.SetColor("_Color", color2);
                totalColors.Add(color2);
            }
            else if (i == 2)
            {
                color.SetColor("_Color", color3);
                totalColors.Add(color3);
            }
            else if (i == 3)
            {
                color.SetColor("_Color", color4);
                totalColors.Add(color4);
            }
            else if (i == 4)
            {
                color.SetColor("_Color", color5);
                totalColors.Add(color5);
            }
            else if (i == 5)
            {
                color.SetColor("_Color", color6);
                totalColors.Add(color6);
            }
            else if (i == 6)
            {
                color.SetColor("_Color", color7);
                totalColors.Add(color7);
            }
            else if (i == 7)
            {
                color.SetColor("_Color", color8);
                totalColors.Add(color8);
            }
            else if (i == 8)
            {
                color.SetColor("_Color", color9);
                totalColors.Add(color9);
            }
            else if (i == 9)
            {
                color.SetColor("_Color", color10);
                totalColors.Add(color10);
            }
            else if (i == 10)
            {
                color.SetColor("_Color", color11);
                totalColors.Add(color11);
            }
            else if (i == 11)
            {
                color.SetColor("_Color", color12);
                totalColors.Add(color12);
            }
            else if (i == 12)
            {
                color.SetColor("_Color", color13);
                totalColors.Add(color13);
            }
            else if (i == 13)
            {
                color.SetColor("_Color", color14);
                totalColors.Add(color14);
            }
            else if (i == 14)
            {
                color.SetColor("_Color", color15);
                totalColors.Add(color15);
            }
            else if (i == 15)
            {
                color.SetColor("_Color", color16);
                totalColors.Add(color16);
            }
            else if (i == 16)
            {
                color.SetColor("_Color", color17);
                totalColors.Add(color17);
            }
            else if (i == 17)
            {
                color.SetColor("_Color", color18);
                totalColors.Add(color18);
            }
            else if (i == 18)
            {
                color.SetColor("_Color", color19);
                totalColors.Add(color19);
            }
            else if (i == 19)
            {
                color.SetColor("_Color", color20);
                totalColors.Add(color20);
            }
            rends[i].SetPropertyBlock(color, 0);
        }
    }

    /// <summary>
    /// Hides the children to tidy up the hierarchy list
    /// </summary>
    private void HideYoKids()
    {
        if (hiddenChildren)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).hideFlags = HideFlags.HideInHierarchy;
            }
        }
        else
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).hideFlags = HideFlags.None;
            }
        }
    }

    /// <summary>
    /// Finds the ColorChangerMat in the project folder
    /// </summary>
    private void GetColorChangerMat()
    {
#if UNITY_EDITOR
        if (!colorChangeMat || colorChangeMat.name != "ColorChangerMat")
        {
            string[] guids = AssetDatabase.FindAssets("ColorChangerMat");
            if (guids.Length > 0)
                colorChangeMat = AssetDatabase.LoadAssetAtPath<Material>(AssetDatabase.GUIDToAssetPath(guids[0]));
        }
#endif
    }
    #endregion
}
