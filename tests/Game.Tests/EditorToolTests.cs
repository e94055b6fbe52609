using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EditorToolTests : Play
    {
        static T Asset<T>(string path) where T : Object { return (T)AssetDatabase.Assets[path]; }

        [Fact]
        public void EachEditorToolDoesItsWorkInTheEditor()
        {
            Start("Launcher", edit: true);
            Run("set \"Lobby Rock\" ColorChanger color1 0,1,0",
                "set \"Snap Cube\" SnapNScale yRot -90",
                "set \"Level Creator\" CreateLevelPrefab levelName Ice",
                "set \"Level Creator\" CreateLevelPrefab makeLevel true",
                "frames 1");

            MeshRenderer rock = Find("Lobby Rock").GetComponent<MeshRenderer>();
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            rock.GetPropertyBlock(block, 0);
            Assert.Equal("ColorChangerMat", rock.sharedMaterial.name);
            Assert.Equal(Color.green, block.GetColor("_Color"));
            Assert.Equal(new Vector3(20, 192, 0), Find("Snap Cube").transform.position);
            Assert.Equal(270f, Find("Snap Cube").GetComponent<SnapNScale>().yRot, 3);

            TerrainData terrain = Asset<TerrainData>("Assets/Do Not Edit OR Delete/Terrains/Ice Terrain.asset");
            Assert.Equal(257, terrain.heightmapWidth);
            Assert.All(terrain.GetHeights(0, 0, 257, 257).Cast<float>(), h => Assert.Equal(0.5f, h));
            Assert.Equal(3, terrain.splatPrototypes.Length);
            Assert.Equal(terrain, Find("Ice").GetComponentInChildren<Terrain>().terrainData);
            Assert.Null(Find("Level Creator"));

            Assert.Null(Find("Unlisted Child").transform.parent);
            Assert.Equal(9, Find("Game Generator").GetComponent<GameGenerator>().generator.levels.Count);
        }

        [Fact]
        public void LevelAssetsAreColouredThroughPropertyBlocksAndDrainableUnlessTurnedOff()
        {
            Start("Launcher", edit: true);
            GameObject level = Asset<GameObject>("Assets/Levels/Level 1.prefab");
            GameObject rock = level.transform.Find("Rock").gameObject;
            Assert.NotNull(rock.GetComponent<MaterialDrainValue>());
            Assert.Equal(new Color(0.55f, 0.3f, 0.2f), rock.GetComponent<ColorChanger>().totalColors[0]);

            Tinkercad statue = level.transform.Find("Statue").GetComponent<Tinkercad>();
            Assert.All(statue.rends, r => Assert.Equal("ColorChangerMat", r.sharedMaterial.name));
            Assert.Equal(new[] { Color.yellow, Color.cyan }, statue.totalColors);
            Assert.All(statue.rends, r => Assert.NotNull(r.GetComponent<MeshCollider>()));
            Assert.NotNull(statue.GetComponent<MaterialDrainValue>());

            Run("set \"Lobby Rock\" ColorChanger canDrain false");
            Assert.NotNull(Find("Lobby Rock").GetComponent<MaterialDrainValue>());
            Run("frames 1");
            Assert.Null(Find("Lobby Rock").GetComponent<MaterialDrainValue>());
        }

        [Fact]
        public void WandAndPotionStatsFollowRarityTypeAndSize()
        {
            Start("Launcher", edit: true);
            Run("set \"Normal Burst Wand\" WandScript wand.damage 70",
                "set \"Normal Burst Wand\" WandScript wand.type Beam",
                "set \"Extraordinary Orb Wand\" WandScript wand.rarity Unique",
                "set \"Quarter Potion\" PotionScript potion.size Half");
            Wand beam = Asset<GameObject>("Assets/Prefabs/Resources/Wands/Normal Burst Wand.prefab").GetComponent<WandScript>().wand;
            Assert.Equal((40f, 1, 37.5f, 62.5f), (beam.damage, beam.spellNum, beam.minSpeed, beam.maxSpeed));

            WandScript orb = Asset<GameObject>("Assets/Prefabs/Resources/Wands/Extraordinary Orb Wand.prefab").GetComponent<WandScript>();
            Assert.Equal((6f, 60f, 10f), (orb.wand.baseDamage, orb.wand.maxDamage, orb.wand.damage));
            Assert.Equal((40f, 30f), (orb.wand.maxSpeed, orb.wand.minSpeed));

            PotionScript potion = Asset<GameObject>("Assets/Prefabs/Resources/Potions/Quarter Potion.prefab").GetComponent<PotionScript>();
            Assert.Equal((50f, 2, Rarity.Super), (potion.potion.value, potion.potion.maxStackNumber, potion.potion.potionRarity));
            Assert.Equal("Half Potion", potion.name);
            Assert.Same(Host.Assets.ShieldMat, potion.inside.sharedMaterial);
        }
    }
}
