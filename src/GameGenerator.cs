using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using System;

public class GameGenerator : MonoBehaviour
{
    [SerializeField]
    public Generator generator;
    private List<Vector3> levelLocations;
    public List<int> levels;
    public List<GameObject> potions;


    public bool generateLevels = true;

    private static int oldSeed;

    private List<LootChestScript> lootChests;

    private PhotonView view;
    public GridHandler gridHandler;

#if UNITY_EDITOR
    [ContextMenu("Collect Assets")]
    private void CollectAssets()
    {
        generator.Clear();

        generator = new Generator();

        List<string[]> filesContainer = new List<string[]>();

        string[] levelFile = AssetDatabase.FindAssets("t:Prefab", new[] { "Assets/Levels" });
        string[] hairstyleFile = AssetDatabase.FindAssets("t:Prefab", new[] { "Assets/Hairstyles" });
        string[] wandsFiles = AssetDatabase.FindAssets("t:Prefab", new[] { "Assets/Prefabs/Resources/Wands" });
        string[] testLevelFiles = AssetDatabase.FindAssets("t:Prefab", new[] { "Assets/Do Not Edit OR Delete/Test Levels" });
        string[] hairColorFiles = AssetDatabase.FindAssets("t:Material", new[] { "Assets/HairColors" });
        string[] playerTextureFiles = AssetDatabase.FindAssets("t:Texture", new[] { "Assets/Textures/Player Textures" });

        filesContainer.Add(levelFile);
        filesContainer.Add(hairstyleFile);
        filesContainer.Add(wandsFiles);
        filesContainer.Add(testLevelFiles);
        filesContainer.Add(hairColorFiles);
        filesContainer.Add(playerTextureFiles);

        for (int i = 0; i < filesContainer.Count; i++)
            for (int j = 0; j < filesContainer[i].Length; j++)
            {
                string path = AssetDatabase.GUIDToAssetPath(filesContainer[i][j]);
                if (i < 4)
                    generator.prefabObjects[i].Add(AssetDatabase.LoadAssetAtPath<GameObject>(path));
                else if (i == 4)
                    generator.hairColors.Add(AssetDatabase.LoadAssetAtPath<Material>(path));
                else
                    generator.playerTextures.Add(AssetDatabase.LoadAssetAtPath<Texture>(path));
            }

    }
#endif

    void Awake()
    {
        view = GetComponent<PhotonView>();
        lootChests = new List<LootChestScript>();
        if(CheckForAssets())
        {
            int currTime = GenerateSeed();

            if(view && PhotonNetwork.IsConnected)
            {
                if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Launcher")
                {
                    SetRandomSeed(oldSeed);
                }
            }
            else if(!PhotonNetwork.IsConnected)
            {

                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Launcher")
                {
                    SetRandomSeed(currTime);
                }
            }
        }
    }

#if UNITY_EDITOR
    private void OnValidate()
    {
        CollectAssets();
    }
#endif

    public void SendRandomSeed(int randomSeed)
    {
        PhotonDebugger.IncrementNumberOfMessages("seed");

        if (!view)
        {
            view = GetComponent<PhotonView>();
        }
        view.RPC("SetRandomSeed", RpcTarget.OthersBuffered, randomSeed);
        SetRandomSeed(randomSeed);
    }

    [PunRPC]
    private void SetRandomSeed(int randomSeed)
    {
        oldSeed = randomSeed;
        UnityEngine.Random.InitState(randomSeed);
        BeginGeneratingLevels();

    }

    public static int GetOldRandomSeed()
    {
        return oldSeed;
    }

    public static void SetRandomToOldSeed()
    {
        UnityEngine.Random.InitState(oldSeed);
    }

    public int GenerateSeed()
    {
        int milliseconds = System.DateTime.Now.Millisecond;
        int seconds = System.DateTime.Now.Second;
        int minutes = System.DateTime.Now.Minute;
        string levelString = minutes.ToString("00") + seconds.ToString("00") + milliseconds.ToString("0000");

        int seed = int.Parse(levelString);

        return seed;
    }

    private void GenerateLevel()
    {
        levelLocations = new List<Vector3>();

        for (int i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                levelLocations.Add(new Vector3(400 * i, 0, 400 * j));
            }
        }

        levels = Enumerable.Range(0, generator.levels.Count).ToList();

        int[] indexes = new int[9];
        for (int i = 0; i < 9; i++)
        {
            int tempRand = UnityEngine.Random.Range(0, levels.Count);
            indexes[i] = levels[tempRand];
            levels.Remove(levels[tempRand]);
        }


        GenerateLevelFromIndexes(indexes);
    }

    private void BeginGeneratingLevels()
    {
        MaterialDrainValue.ResetCurrentMaterialIndex();
        if (generateLevels)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Launcher")
            {
                GenerateLevel();
            }
        }
        StartCoroutine(gridHandler.InitializeGrid());
    }

    private void GenerateLevelFromIndexes(int[] indexes)
    {
        for (int i = 0; i < 9; i++)
        {
            GameObject level = Instantiate(generator.levels[indexes[i]], levelLocations[i], Quaternion.Euler(Vector3.zero), transform);
            SetLayerAndTagRecursively(level, "Environment");
        }

        transform.position = new Vector3(-10, 0, -10);
    }

    private void SetLayerAndTagRecursively(GameObject obj, string layerName)
    {

        int layer = LayerMask.NameToLayer(layerName);
        if(null == obj)
        {
            return;
        }
         
        obj.layer = layer;
        obj.tag = layerName;

        
        foreach(Transform child in obj.transform)
        {

            if(null == child || child.gameObject.layer == LayerMask.NameToLayer("Level Editor") || child.gameObject.tag == "Wand" || child.gameObject.tag == "Potion")
            {
                continue;
            }

            SetLayerAndTagRecursively(child.gameObject, layerName);
        }
    }

    private bool CheckForAssets()
    {
        if (generator.levels.Count < 9)
        {
            for (int i = 0; i < generator.testLevels.Count; i++)
            {
                generator.levels.Add(generator.testLevels[i]);
                if (generator.levels.Count == 9)
                    break;
            }

            if(generator.levels.Count < 9)
            {
                Debug.LogError("You need at least nine (9) levels to generate a map. Please add more levels (Prefab) to the Assets/Levels folder.");
                return false;
            }
        }

        if (generator.wands.Count < 1)
        {
            Debug.LogError("You need at least one (1) wand to generate a map. Please add more wands (Prefab) to the Assets/Wands folder.");
            return false;
        }
        else if (generator.hairStyles.Count < 1)
        {
            Debug.LogError("You need at least one (1) hairstyle to generate a player. Please add more hairstyles (Prefab) to the Assets/HairStyles folder.");
            return false;
        }
        else if (generator.hairColors.Count < 1)
        {
            Debug.LogError("You need at least one (1) haircolor to generate a player. Please add more haircolors (Material) to the Assets/HairColors folder.");
            return false;
        }
        else if (generator.playerTextures.Count < 1)
        {
            Debug.LogError("You need at least one (1) player texture to generate a player. Please add more player textures (Texture) to the Assets/Textures/PlayerTextures folder.");
            return false;
        }
        else
            return true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    [PunRPC]
    public void ChestOpened(int chestIndex)
    {
        if (lootChests.Count <= 0)
            GetLootChests();

        LootChestScript chest = GetChest(chestIndex);

        if (!chest)
        {
            return;
        }

        chest.ReleaseTheItems();
    }

    [PunRPC]
    public void ForceItemsOutOfChest(int chestIndex, int[] viewIDs)
    {
        if (lootChests.Count <= 0)
            GetLootChests();

        LootChestScript chest = GetChest(chestIndex);

        if (!chest)
        {
            return;
        }

        chest.ForceItemsOutOfChest(viewIDs);
    }

    private LootChestScript GetChest(int chestIndex)
    {
        if (lootChests.Count <= 0)
        {
            Debug.Log("No Chests are in the list");
            return null;
        }

        LootChestScript foundChest = lootChests.Find(chest => { return chest.chestIndex == chestIndex; });
        
        if(!foundChest)
        {
            Debug.Log("No chest found with that index");
            return null;
        }

        return foundChest;
    }

    private void GetLootChests()
    {
        GameObject[] chests = GameObject.FindGameObjectsWithTag("LootChest");

        for(int i = 0; i < chests.Length; i++)
        {
            LootChestScript chest = chests[i].GetComponent<LootChestScript>();
            if (chest)
            {
                lootChests.Add(chest);
            }
        }
    }
}
[System.Serializable]
public class Generator
{
    [ReadOnly]
    public List<List<GameObject>> prefabObjects;

    [ReadOnly]
    public List<GameObject> levels;
    [ReadOnly]
    public List<GameObject> hairStyles;
    [ReadOnly]
    public List<GameObject> wands;
    [ReadOnly]
    public List<GameObject> testLevels;
    [ReadOnly]
    public List<Material> hairColors;
    [ReadOnly]
    public List<Texture> playerTextures;

    public Generator()
    {
        levels = new List<GameObject>();
        hairStyles = new List<GameObject>();
        wands = new List<GameObject>();
        testLevels = new List<GameObject>();
        hairColors = new List<Material>();
        playerTextures = new List<Texture>();
        prefabObjects = new List<List<GameObject>>
        {
            levels,
            hairStyles,
            wands,
            testLevels
        };
    }

    public void Clear()
    {
        levels.Clear();
        hairStyles.Clear();
        wands.Clear();
        testLevels.Clear();
        hairColors.Clear();
        playerTextures.Clear();
        prefabObjects.Clear();
    }
}
