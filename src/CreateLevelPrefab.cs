using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class CreateLevelPrefab : MonoBehaviour
{
    [ReadOnly]
    public GameObject defaultLevel;

    public string levelName;

    [BoolToButton("makeLevel")]
    public bool makeLevel = false;

    [BoolToButton("")]
    public bool destroyMe = false;

#if UNITY_EDITOR
    private void OnValidate()
    {
        if (gameObject.activeInHierarchy && makeLevel && defaultLevel)
        {
            GameObject newLevel = Instantiate(defaultLevel);
            newLevel.name = levelName;

            TerrainData terrainData = new TerrainData();
            terrainData.size = new Vector3(50, 400, 50);
            terrainData.heightmapResolution = 257;
            terrainData.baseMapResolution = 1024;
            terrainData.SetDetailResolution(1024, 8);

            AssetDatabase.CreateAsset(terrainData, "Assets/Do Not Edit OR Delete/Terrains/" + levelName + " Terrain.asset");

            GameObject levelTerrain = Terrain.CreateTerrainGameObject(terrainData);
            levelTerrain.name = levelName + " Terrain";
            levelTerrain.transform.SetParent(newLevel.transform);

            string[] textureGuids = AssetDatabase.FindAssets("t:Texture2D", new[] { "Assets/Textures/Terrain Textures" });
            TerrainData levelTerrainData = levelTerrain.GetComponent<Terrain>().terrainData;
            SplatPrototype[] splats = new SplatPrototype[textureGuids.Length];

            for (int i = 0; i < textureGuids.Length; i++)
            {
                var asset = AssetDatabase.GUIDToAssetPath(textureGuids[i]);
                splats[i] = new SplatPrototype();
                splats[i].texture = AssetDatabase.LoadAssetAtPath<Texture2D>(asset);
            }

            var width = levelTerrainData.heightmapWidth;
            var height = levelTerrainData.heightmapHeight;

            Debug.Log(width + ", " + height);

            float[,] heights = levelTerrainData.GetHeights(0, 0, width, height);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    heights[x, y] = 0.5f;
                }
            }

            levelTerrain.GetComponent<Terrain>().terrainData.SetHeights(0, 0, heights);
            levelTerrain.GetComponent<Terrain>().terrainData.splatPrototypes = splats;

            destroyMe = true;
            EditorApplication.delayCall += delegate () 
            {
                DestroyImmediate(gameObject);
            };
        }
    }
#endif

    private void Update()
    {
        if (transform.childCount > 0)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                transform.GetChild(i).parent = null;
            }
        }
    }
}
