using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class ColorChanger : MonoBehaviour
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
    [HideInInspector] public bool getColors = false;
    [HideInInspector] public bool setColors = false;

    [HideInInspector] public int totalMats = 1;
    MeshRenderer rend;
    public bool canDrain = true;
    Material[] sharedMaterialsCopy;

    #region Functions
    void Awake()
    {
        PrepAndSet();
    }

    void OnValidate()
    {
        if (gameObject.activeInHierarchy)
        {
            PrepAndSet();
            DrainCheck();
        }
    }

    private void PrepAndSet()
    {
        if (GetComponent<MeshRenderer>())
        {
            rend = GetComponent<MeshRenderer>();
        }
        else
        {
            Debug.LogError("The" + gameObject.name
            + " has no Mesh Renderer. The ColorChanger script will not work on an object without a Mesh Renderer. Please remove this script from the GameObject.");
            return;
        }
        totalMats = rend.sharedMaterials.Length;
        sharedMaterialsCopy = rend.sharedMaterials;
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
                        if (rend.sharedMaterials[i].name != "ColorChangerMat")
                        {
                            GetSpecificColor(i);
                            if (colorChangeMat)
                            {
                                sharedMaterialsCopy[i] = colorChangeMat;
                            }
                        }
                    }
                    rend.sharedMaterials = sharedMaterialsCopy;
                    ChangeColors();
                }
                else if (totalMats > 20)
                {
                    Debug.LogError("The " + gameObject.name
                    + " has too many materials. The ColorChanger script will not work for this GameObject because it has too many materials. Please remove this script from the GameObject.");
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
            color1 = rend.sharedMaterials[i].color;
        }
        else if (i == 1)
        {
            color2 = rend.sharedMaterials[i].color;
        }
        else if (i == 2)
        {
            color3 = rend.sharedMaterials[i].color;
        }
        else if (i == 3)
        {
            color4 = rend.sharedMaterials[i].color;
        }
        else if (i == 4)
        {
            color5 = rend.sharedMaterials[i].color;
        }
        else if (i == 5)
        {
            color6 = rend.sharedMaterials[i].color;
        }
        else if (i == 6)
        {
            color7 = rend.sharedMaterials[i].color;
        }
        else if (i == 7)
        {
            color8 = rend.sharedMaterials[i].color;
        }
        else if (i == 8)
        {
            color9 = rend.sharedMaterials[i].color;
        }
        else if (i == 9)
        {
            color10 = rend.sharedMaterials[i].color;
        }
        else if (i == 10)
        {
            color11 = rend.sharedMaterials[i].color;
        }
        else if (i == 11)
        {
            color12 = rend.sharedMaterials[i].color;
        }
        else if (i == 12)
        {
            color13 = rend.sharedMaterials[i].color;
        }
        else if (i == 13)
        {
            color14 = rend.sharedMaterials[i].color;
        }
        else if (i == 14)
        {
            color15 = rend.sharedMaterials[i].color;
        }
        else if (i == 15)
        {
            color16 = rend.sharedMaterials[i].color;
        }
        else if (i == 16)
        {
            color17 = rend.sharedMaterials[i].color;
        }
        else if (i == 17)
        {
            color18 = rend.sharedMaterials[i].color;
        }
        else if (i == 18)
        {
            color19 = rend.sharedMaterials[i].color;
        }
        else if (i == 19)
        {
            color20 = rend.sharedMaterials[i].color;
        }
    }

    /// <summary>
    /// Changes the colors of the colorChangerMat on the mesh renderer
    /// </summary>
    private void ChangeColors()
    {
        totalColors = new List<Color>();
        totalColors.Clear();
        for (int i = 0; i < rend.sharedMaterials.Length; i++)
        {
            MaterialPropertyBlock color = new MaterialPropertyBlock();
            rend.GetPropertyBlock(color, i);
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
            rend.SetPropertyBlock(color, i);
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
