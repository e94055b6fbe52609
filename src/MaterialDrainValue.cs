/*
 * Tracks how far an object's color has been drained to grayscale and turns drained amounts into
 * per-color energy for a player. Start gives each instance a sequential index from a shared static
 * counter and picks one setup path by which sibling component exists. Setup collects the object's
 * materials and colors and derives totalEnergy from the bounding volume, or fixes it for a Llama.
 * While a player drains, DrainColor advances gScale through Drain, reports the same change to the
 * Build component by index and accumulates player.gainedEnergy. GetEnergy later splits that amount
 * over the object's colors into the player's EnergyList.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialDrainValue : MonoBehaviour
{

    /// <summary>
    /// Shared by all instances, so indices follow Start order; ResetCurrentMaterialIndex sets it
    /// back to 0 so numbering restarts.
    /// </summary>
    static int currentIndex = 0;
    /// <summary>
    /// Identifies this object to GetMaterialDrainValue and to Build.AddGrayScaleUpdate.
    /// </summary>
    [HideInInspector] public int index;
    [HideInInspector] public float drainValue = 0;
    [HideInInspector] public float totalEnergy;
    /// <summary>
    /// Grayscale fraction, capped at 1 by Drain; once it reaches 1, Update marks the object
    /// drained.
    /// </summary>
    [HideInInspector] public float gScale = 0;
    /// <summary>
    /// timer only grows while timerStart is set, which DrainColor sets and clears.
    /// </summary>
    [HideInInspector] public float cubedRoot, drain = 0.5f, timer = 0;
    [HideInInspector] public Material[] objMats, energyMats;
    [HideInInspector] public List<Color> objColors;
    [HideInInspector] public float objVolume = 0f;

    bool drained = false,timerStart = false, llama = false;

    Build buildScript;

    void Start()
    {
        index = currentIndex;
        currentIndex++;
        // Order decides precedence: Tinkercad, then ColorChanger, then Llama; objects with none
        // take the ColorChanger path, which then reads colors from the materials.
        if (GetComponent<Tinkercad>())
        {
            TinkerSetUp();
        }
        else if (GetComponent<ColorChanger>())
        {
            ColorChangerSetUp();
        }
        else if (GetComponent<Llama>())
        {
            LlamaSetUp();
        }
        else
        {
            ColorChangerSetUp();
        }

        // Runs after setup, so without a Build Manager the materials and energy are still
        // prepared; buildScript stays null and DrainColor skips the Build update.
        GameObject buildManager = GameObject.FindGameObjectWithTag("Build Manager");
        if (!buildManager)
        {
            Debug.Log("No Build Manager Found");
            return;
        }

        buildScript = buildManager.GetComponent<Build>();
    }

    public static void ResetCurrentMaterialIndex()
    {
        currentIndex = 0;
    }

    /// <summary>
    /// Linear scan over every loaded instance per call; returns the first scene object with a
    /// matching index, or null.
    /// </summary>
    public static MaterialDrainValue GetMaterialDrainValue(int index)
    {
        // FindObjectsOfTypeAll also returns inactive objects, so a disabled object can still be
        // found by index. It returns loaded prefabs too, whose index is never assigned, so only
        // objects in a scene count.
        MaterialDrainValue[] drainValues = Resources.FindObjectsOfTypeAll<MaterialDrainValue>();
        for (int i = 0; i < drainValues.Length; i++)
        {
            if (drainValues[i].index == index && drainValues[i].gameObject.scene.IsValid())
                return drainValues[i];
        }
        return null;
    }
    void TinkerSetUp()
    {
        // Both arrays and objColors hold one entry per Tinkercad renderer, with colors taken from
        // totalColors in the same order.
        objMats = new Material[GetComponent<Tinkercad>().rends.Length];
        energyMats = new Material[GetComponent<Tinkercad>().rends.Length];
        objColors = new List<Color>();
        objColors.Clear();
        Vector3 s = Vector3.one;
        bool checkedScale = false;
        for (int i = 0; i < GetComponent<Tinkercad>().rends.Length; i++)
        {
            // Renderer.material yields a per-renderer instance, so grayscale set in Drain changes
            // only this object; the shared material is kept in energyMats.
            objMats[i] = GetComponent<Tinkercad>().rends[i].material;
            energyMats[i] = GetComponent<Tinkercad>().rends[i].sharedMaterial;
            objColors.Add(GetComponent<Tinkercad>().totalColors[i]);
            // Volume comes from the first pair of distinct child MeshRenderers with exactly equal
            // world bounds sizes; if no pair matches, s stays (1,1,1) and the volume is 1.
            if (!checkedScale)
                for(int j = 0; j < transform.childCount; j++)
                {
                    if(transform.GetChild(i) != transform.GetChild(j) && transform.GetChild(i).GetComponent<MeshRenderer>() && transform.GetChild(j).GetComponent<MeshRenderer>())
                    {
                        if (transform.GetChild(i).GetComponent<MeshRenderer>().bounds.size == transform.GetChild(j).GetComponent<MeshRenderer>().bounds.size)
                        {
                            s = transform.GetChild(i).GetComponent<MeshRenderer>().bounds.size;
                            checkedScale = true;
                            break;
                        }
                    }
                }
        }

        objVolume = s.x * s.y * s.z;
        // Edge of a cube with the same volume; e.g. bounds 2x2x2 give volume 8, cubedRoot 2, and
        // totalEnergy about 0.165 + 1.755 - 0.419 = 1.50.
        cubedRoot = Mathf.Pow(objVolume, 0.33333334f);
        totalEnergy = 0.041267943f * Mathf.Pow(cubedRoot, 2) + 0.87739235f * cubedRoot - 0.41866028f;
    }

    void ColorChangerSetUp()
    {
        // Without a MeshRenderer, setup stops here and objMats, objColors and totalEnergy keep
        // their defaults.
        if (!GetComponent<MeshRenderer>())
        {
            return;
        }

        objMats = GetComponent<MeshRenderer>().materials;
        energyMats = GetComponent<MeshRenderer>().sharedMaterials;
        objColors = new List<Color>();
        objColors.Clear();

        int j = 0;
        foreach(Material mat in objMats)
        {
            // Each instance material is switched to the shader whose _Grayscale property Drain
            // writes.
            if (mat.shader != Shader.Find("Custom/BattleRoyaleDefault"))
            {
                mat.shader = Shader.Find("Custom/BattleRoyaleDefault");
            }
            // Without a ColorChanger each material's own color is used; with one, its totalColors
            // are read by the same index j as the materials.
            if(!GetComponent<ColorChanger>())
                objColors.Add(mat.color);
            else
                objColors.Add(GetComponent<ColorChanger>().totalColors[j]);

            j++;
        }

        Vector3 s = GetComponent<MeshRenderer>().bounds.size;
        objVolume = s.x * s.y * s.z;
        cubedRoot = Mathf.Pow(objVolume, 0.33333334f);
        totalEnergy = 0.041267943f * Mathf.Pow(cubedRoot, 2) + 0.87739235f * cubedRoot - 0.41866028f;
    }

    void LlamaSetUp()
    {
        objMats = GetComponent<MeshRenderer>().materials;
        energyMats = GetComponent<MeshRenderer>().sharedMaterials;
        objColors = new List<Color>();
        objColors.Clear();

        objColors.Add(GetComponent<MeshRenderer>().material.color);

        // Fixed energy and a single color regardless of size; the llama flag triples the drain
        // rate in DrainColor.
        totalEnergy = 250;
        llama = true;
    }

    /// <summary>
    /// Called once per frame while draining; returns false when fully drained (also stopping the
    /// timer) or when the player's held plus gained energy reaches 500, otherwise drains one
    /// frame's worth and returns true.
    /// </summary>
    public bool DrainColor(PlayerBase player)
    {
        if(drained)
        {
            if(timerStart)
                timerStart = false;
            return false;
        }
        
        if((player.gainedEnergy + player.buildEnergies.TotalEnergy()) >= 500)
            return false;

        timerStart = true;
        float drainRate = llama ? 15 : 5;

        // Fraction of the object drained this frame. With totalEnergy 1.5 at rate 5, gScale
        // reaches 1 after 0.3 s while the player gains 5 × 0.3 = 1.5, so a full drain yields
        // roughly totalEnergy.
        float change = Time.deltaTime * drainRate / totalEnergy;

        if (buildScript)
        {
            buildScript.AddGrayScaleUpdate(index, change);
        }

        Drain(change);
        player.gainedEnergy += Time.deltaTime * drainRate;
        if(player.gainedEnergy < 0)
            player.gainedEnergy = 0;

        return true;
    }

    /// <summary>
    /// Adds change to gScale, caps it at 1 and writes it to every instance material; null entries
    /// are logged and skipped.
    /// </summary>
    public void Drain(float change)
    {
        gScale += change;

        if (gScale > 1)
            gScale = 1;

        foreach (Material mat in objMats)
        {
            if (!mat)
            {
                Debug.LogError("no material?");
                continue;
            }
            mat.SetFloat("_Grayscale", gScale);
        }
    }

    /// <summary>
    /// Splits gainedEnergy evenly over objColors, e.g. 6 over two colors gives 3 each, adding each
    /// share to a matching color entry or appending a new one, then resets gainedEnergy to 0.
    /// </summary>
    public void GetEnergy(PlayerBase player)
    {
        player.gainedEnergy = player.gainedEnergy / objColors.Count;

        if (player.buildEnergies.list.Count > 0)
        {
            // Only entries present before this call are searched, so a color listed twice in
            // objColors and not yet held is appended twice.
            int id = player.buildEnergies.list.Count;
            for (int j = 0; j < objColors.Count; j++)
            {
                bool done = false;
                for (int i = 0; i < id; i++)
                {
                    if (player.buildEnergies.list[i].color == objColors[j])
                    {
                        player.buildEnergies.list[i].AddEnergy(player.gainedEnergy);
                        done = true;
                        break;
                    }
                }
                if (!done)
                {
                    player.buildEnergies.list.Add(new Energy(objColors[j], player.gainedEnergy));
                }
            }
        }
        else
        {
            // With an empty list every color is appended, duplicates included.
            foreach(Color c in objColors)
                player.buildEnergies.list.Add(new Energy(c, player.gainedEnergy));
        }
        player.gainedEnergy = 0;
    }
    private void Update()
    {
        // drained is set here, so DrainColor stops only on the next call after gScale reaches 1.
        if(gScale >= 1)
        {
            drained = true;
        }

        if(timerStart)
            timer += Time.deltaTime;
    }
}

/// <summary>
/// One color's or material's stored energy; each constructor fills only the fields it is given.
/// </summary>
[System.Serializable]
public class Energy
{
    [ReadOnly] public Material material;
    [ReadOnly] public Color color;
    [ReadOnly] public float amount;

    public Energy(Material mat, Color col, float val)
    {
        material = mat;
        amount = val;
        color = col;
    }

    public Energy(Color col, float val)
    {
        color = col;
        amount = val;
    }

    public Energy(Material mat, float val)
    {
        material = mat;
        amount = val;
    }

    public void AddEnergy(float val)
    {
        amount += val;
    }

    public void SubtractEnergy(float val)
    {
        amount -= val;
    }
}

[System.Serializable]
public class EnergyList
{
    [ReadOnly]
    public List<Energy> list;

    public EnergyList()
    {

    }

    public float TotalEnergy()
    {
        float e = 0;
        for (int i = 0; i < list.Count; i++)
        {
            e += list[i].amount;
        }
        return e;
    }

    /// <summary>
    /// True as soon as the running sum strictly exceeds required; amounts [3, 2] with required 5
    /// return false, as does an empty list.
    /// </summary>
    public bool HasEnoughEnergy(float required)
    {
        float d = 0;
        for (int i = 0; i < list.Count; i++)
        {
            d += list[i].amount;
            if (d > required)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Spends from the last entry backward: a larger entry is reduced and the loop stops, otherwise
    /// the entry is emptied and removed and the remainder carries on. [4, 3] minus 5 leaves [2];
    /// any excess beyond the total leaves the list empty.
    /// </summary>
    public void SubtractFromList(float val)
    {
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].amount > val)
            {
                list[i].SubtractEnergy(val);
                val = 0;
                if (list[i].amount <= 0)
                {
                    list.RemoveAt(i);
                }
                break;
            }
            else
            {
                float val2 = val - list[i].amount;
                list[i].SubtractEnergy(list[i].amount);
                val = val2;
                list.RemoveAt(i);
            }
        }
    }
}
