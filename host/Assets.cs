// The host's assets (AssetDatabase path -> object), built in code from the project's components. All art is a
// blank placeholder: unit cubes, plain materials, empty textures.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEditor;
using UnityEngine;

namespace Host
{
    public static class Assets
    {
        public static GameObject Player, TestPlayer, LlamaPrefab, WandModel, PotionModel, Orb, Beam, Scatter, Burst;
        public static GameObject FloorBlock, WallBlock, RampBlock, FloorGizmo, WallGizmo, RampGizmo;
        public static readonly List<GameObject> Wands = new List<GameObject>(), Potions = new List<GameObject>();
        public static Material HealthMat, ShieldMat;
        static int viewIds;

        public static void Load()
        {
            AssetDatabase.Assets.Clear();
            Wands.Clear();
            Potions.Clear();
            viewIds = 500;
            Shader.Register("Custom/BattleRoyaleDefault", "_Color", "_Grayscale", "_MainTex");
            Shader.Register("Custom/Grass", "_Color", "_WaveAndDistance");
            Engine.BuildAssets(Build);
            foreach (GameObject asset in AssetDatabase.Assets.Values.OfType<GameObject>().ToList())
                foreach (MonoBehaviour m in asset.GetComponentsInChildren<MonoBehaviour>(true))
                    Engine.Call(m, "OnValidate", null);
            Engine.ResourcePrefabs["player"] = Player;
            foreach (GameObject w in Wands) Engine.ResourcePrefabs["Wands/" + w.name] = w;
            foreach (GameObject p in Potions) Engine.ResourcePrefabs["Potions/" + p.name] = p;
        }

        static void Build()
        {
            Material colorChangerMat = new Material(Shader.Find("Custom/BattleRoyaleDefault"));
            AssetDatabase.Add("Assets/Materials/ColorChangerMat.mat", colorChangerMat);
            AssetDatabase.Add("Assets/Photon/PhotonServerSettings.asset", PhotonNetwork.PhotonServerSettings);
            AssetDatabase.Add("Assets/Materials/Health Potion Mat.mat", HealthMat = Mat(new Color(0.9f, 0.1f, 0.1f)));
            AssetDatabase.Add("Assets/Materials/Shield Potion Mat.mat", ShieldMat = Mat(new Color(0.1f, 0.4f, 0.9f)));
            foreach (string t in new[] { "Grass", "Rock", "Sand" })
                AssetDatabase.Add("Assets/Textures/Terrain Textures/" + t + ".png", new Texture2D(64, 64));
            foreach (string t in new[] { "Skin Light", "Skin Medium", "Skin Dark" })
                AssetDatabase.Add("Assets/Textures/Player Textures/" + t + ".png", new Texture2D(64, 64));
            foreach ((string n, Color c) in new[] { ("Black", Color.black), ("Brown", new Color(0.4f, 0.25f, 0.1f)), ("Blonde", new Color(0.95f, 0.85f, 0.4f)) })
                AssetDatabase.Add("Assets/HairColors/" + n + ".mat", Mat(c));
            for (int i = 1; i <= 3; i++)
            {
                GameObject hair = Cube("Hair " + i, null, Vector3.zero, new Vector3(0.6f, 0.2f * i, 0.6f), Color.gray, false);
                AssetDatabase.Add("Assets/Hairstyles/Hair " + i + ".prefab", hair);
            }

            WandModel = Cube("Wand Model", null, Vector3.zero, new Vector3(0.1f, 0.1f, 1f), Color.white, false);
            PotionModel = new GameObject("Potion Model");
            PotionModel.AddComponent<DisplayPotion>().mesh = Cube("Glass", PotionModel.transform, Vector3.zero, new Vector3(0.4f, 0.6f, 0.4f), Color.white, false).GetComponent<MeshRenderer>();
            AssetDatabase.Add("Assets/Prefabs/Display/Wand Model.prefab", WandModel);
            AssetDatabase.Add("Assets/Prefabs/Display/Potion Model.prefab", PotionModel);

            Orb = Projectile<OrbProjectile>("Orb", 0.3f);
            Beam = Projectile<BeamProjectile>("Beam", 0.2f);
            Scatter = Projectile<ScatterProjectile>("Scatter", 0.1f);
            Burst = Projectile<BurstProjectile>("Burst", 0.15f);

            Wands.Add(Wand("Basic Scatter Wand", WandType.Scatter, WandSubType.None, Rarity.Basic, 1));
            Wands.Add(Wand("Normal Burst Wand", WandType.Burst, WandSubType.None, Rarity.Normal, 1));
            Wands.Add(Wand("Unique Auto Beam Wand", WandType.Beam, WandSubType.Auto, Rarity.Unique, 2));
            Wands.Add(Wand("Super Charged Orb Wand", WandType.Orb, WandSubType.Charged, Rarity.Super, 2));
            Wands.Add(Wand("Extraordinary Orb Wand", WandType.Orb, WandSubType.None, Rarity.Extraordinary, 3));
            foreach (GameObject w in Wands) AssetDatabase.Add("Assets/Prefabs/Resources/Wands/" + w.name + ".prefab", w);

            Potions.Add(Potion("Mini Potion", PotionSize.Mini, PotionType.Health));
            Potions.Add(Potion("Quarter Potion", PotionSize.Quarter, PotionType.Shield));
            Potions.Add(Potion("Half Potion", PotionSize.Half, PotionType.Health));
            Potions.Add(Potion("Full Potion", PotionSize.Full, PotionType.Health));
            foreach (GameObject p in Potions) AssetDatabase.Add("Assets/Prefabs/Resources/Potions/" + p.name + ".prefab", p);

            (FloorBlock, FloorGizmo) = Block("Floor", new Vector3(0, -2.25f, 0), new Vector3(5, 0.5f, 5));
            (WallBlock, WallGizmo) = Block("Wall", new Vector3(0, 0, 2.25f), new Vector3(5, 5, 0.5f));
            (RampBlock, RampGizmo) = Block("Ramp", Vector3.zero, new Vector3(5, 0.5f, 7));
            Player = PlayerPrefab("player", false);
            TestPlayer = PlayerPrefab("Test Player", true);
            AssetDatabase.Add("Assets/Prefabs/Resources/player.prefab", Player);
            AssetDatabase.Add("Assets/Prefabs/Test Player.prefab", TestPlayer);

            LlamaPrefab = Cube("Llama", null, Vector3.zero, new Vector3(1, 2, 2), new Color(0.9f, 0.8f, 0.6f), true);
            LlamaPrefab.AddComponent<Llama>();
            LlamaPrefab.AddComponent<MaterialDrainValue>();
            AssetDatabase.Add("Assets/Prefabs/Llama.prefab", LlamaPrefab);

            for (int i = 1; i <= 9; i++) AssetDatabase.Add("Assets/Levels/Level " + i + ".prefab", Level("Level " + i, i));
            AssetDatabase.Add("Assets/Do Not Edit OR Delete/Test Levels/Test Level.prefab", Level("Test Level", 10));
            AssetDatabase.Add("Assets/Do Not Edit OR Delete/Default Level.prefab", new GameObject("Default Level"));
        }

        // ---- building blocks ----
        public static Material Mat(Color c, string shader = "Standard")
        {
            Material m = new Material(Shader.Find(shader)) { name = "Plain" };
            m.color = c;
            return m;
        }

        public static GameObject Obj(string name, Transform parent, Vector3 localPosition, string tag = null)
        {
            GameObject g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = localPosition;
            if (tag != null) g.tag = tag;
            return g;
        }

        /// <summary>A placeholder cube: renderer in a plain material, and a solid box collider when asked.</summary>
        public static GameObject Cube(string name, Transform parent, Vector3 localPosition, Vector3 scale, Color color, bool solid)
        {
            GameObject g = Obj(name, parent, localPosition);
            g.transform.localScale = scale;
            g.AddComponent<MeshRenderer>().sharedMaterial = Mat(color);
            if (solid) g.AddComponent<BoxCollider>();
            return g;
        }

        public static PhotonView View(GameObject g)
        {
            PhotonView view = g.AddComponent<PhotonView>();
            view.ViewID = ++viewIds;
            return view;
        }

        static GameObject Projectile<T>(string name, float radius) where T : Projectile
        {
            GameObject g = Cube(name, null, Vector3.zero, Vector3.one * radius * 2, Color.magenta, false);
            g.tag = "Projectile";
            g.AddComponent<SphereCollider>().isTrigger = true;
            g.AddComponent<Rigidbody>().useGravity = false;
            g.AddComponent<T>();
            AssetDatabase.Add("Assets/Prefabs/Spells/" + name + ".prefab", g);
            return g;
        }

        /// <summary>A pickup item: pickup sphere (trigger), a small solid box to lie on the ground, Rigidbody, PhotonView.</summary>
        static GameObject Item(string name, string tag, Vector3 size)
        {
            GameObject g = Cube(name, null, Vector3.zero, Vector3.one, Color.white, false);
            g.tag = tag;
            g.AddComponent<BoxCollider>().size = size;
            SphereCollider pickup = g.AddComponent<SphereCollider>();
            pickup.isTrigger = true;
            pickup.radius = 2f;
            g.AddComponent<Rigidbody>();
            g.AddComponent<PhotonView>();
            return g;
        }

        static GameObject Wand(string name, WandType type, WandSubType subType, Rarity rarity, int auras)
        {
            GameObject g = Item(name, "Wand", new Vector3(0.1f, 0.1f, 1f));
            WandScript script = g.AddComponent<WandScript>();
            script.wandPrefab = WandModel;
            script.wand.type = type;
            script.wand.subType = subType;
            script.wand.rarity = rarity;
            script.wand.aura1Color = Color.cyan;
            script.wand.aura2Color = Color.magenta;
            script.wand.aura3Color = Color.yellow;
            for (int i = 0; i < auras; i++)
                Obj("Aura " + (i + 1), g.transform, new Vector3(0, 0, 0.5f)).AddComponent<ParticleSystem>();
            return g;
        }

        static GameObject Potion(string name, PotionSize size, PotionType type)
        {
            GameObject g = Item(name, "Potion", new Vector3(0.4f, 0.6f, 0.4f));
            PotionScript script = g.AddComponent<PotionScript>();
            script.potion.size = size;
            script.potion.type = type;
            script.potionPrefab = PotionModel;
            script.potionMats = new List<Material> { HealthMat, ShieldMat };
            GameObject bottle = Cube("Bottle", g.transform, Vector3.zero, new Vector3(0.4f, 0.6f, 0.4f), Color.white, false);
            script.potionParts = new List<GameObject> { bottle };
            script.inside = Cube("Inside", bottle.transform, Vector3.zero, Vector3.one * 0.8f, Color.white, false).GetComponent<MeshRenderer>();
            return g;
        }

        /// <summary>A built block (BlockHealth root, a model child, its collider tagged Building below) and its gizmo, built alike.</summary>
        static (GameObject, GameObject) Block(string name, Vector3 offset, Vector3 size)
        {
            GameObject Shape(string kind, Color color, bool solid)
            {
                GameObject root = new GameObject(name + " " + kind);
                GameObject model = Obj("Model", root.transform, offset);
                if (name == "Ramp") model.transform.localEulerAngles = new Vector3(-45, 0, 0);
                GameObject cube = Cube(solid ? "Collider" : "Shape", model.transform, Vector3.zero, size, color, solid);
                if (solid) cube.tag = "Building";
                return root;
            }
            GameObject block = Shape("Block", Color.white, true), gizmo = Shape("Gizmo", new Color(0, 1, 1, 0.3f), false);
            block.AddComponent<BlockHealth>();
            AssetDatabase.Add("Assets/Prefabs/Building/" + name + " Block.prefab", block);
            AssetDatabase.Add("Assets/Prefabs/Building/" + name + " Gizmo.prefab", gizmo);
            return (block, gizmo);
        }

        static GameObject PlayerPrefab(string name, bool magicPowers)
        {
            GameObject g = Obj(name, null, Vector3.zero, "Player");
            g.AddComponent<PhotonView>();
            g.AddComponent<CharacterController>();
            Animator anim = g.AddComponent<Animator>();
            anim.AddEvent("LeftClick", "AnimCast");
            anim.AddEvent("Charged=false", "AnimCast", 0.1f); // a charged wand casts on release
            anim.AddEvent("Drink", "DrankPotion", 0.5f);
            Obj("Body", g.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>().sharedMaterial = Mat(Color.white);
            GameObject neck = Obj("Neck Pivot", g.transform, new Vector3(0, 0.8f, 0));
            GameObject head = Obj("Head", neck.transform, new Vector3(0, 0.3f, 0));
            GameObject rightHand = Obj("Right Hand", g.transform, new Vector3(0.6f, 0.2f, 0.4f));
            GameObject leftHand = Obj("Left Hand", g.transform, new Vector3(-0.6f, 0.2f, 0.4f));
            LineRenderer beam = Obj("Energy Beam", g.transform, Vector3.zero).AddComponent<LineRenderer>();
            GameObject healthPotion = Cube("Health Potion", leftHand.transform, Vector3.zero, Vector3.one * 0.3f, Color.red, false);
            GameObject shieldPotion = Cube("Shield Potion", leftHand.transform, Vector3.zero, Vector3.one * 0.3f, Color.blue, false);
            healthPotion.SetActive(false);
            shieldPotion.SetActive(false);
            GameObject builder = Cube("Builder Wand", rightHand.transform, Vector3.zero, new Vector3(0.1f, 0.1f, 1f), Color.white, false);
            builder.tag = "Builder Wand";
            builder.GetComponent<MeshRenderer>().enabled = false;
            builder.AddComponent<BuildWandRandomizer>();
            GameObject magicSpawn = Obj("Magic Spawn", rightHand.transform, new Vector3(0, 0, 0.6f));

            PlayerBase pb = g.AddComponent<PlayerBase>();
            pb.rightHand = rightHand.transform;
            pb.leftHand = leftHand.transform;
            pb.neckPivot = neck;
            pb.energyBeam = beam;
            pb.healthPotion = healthPotion;
            pb.shieldPotion = shieldPotion;
            pb.builderWand = builder;
            pb.magicSpawn = magicSpawn.transform;
            pb.orb = Orb; pb.beam = Beam; pb.scatter = Scatter; pb.burst = Burst;
            pb.manaRegenVal = 0.25f;
            pb.refreshRate = 2f;
            g.AddComponent<PlayerRandomizer>().playerHead = head.transform;
            if (magicPowers)
            {
                MagicPowers mp = g.AddComponent<MagicPowers>();
                mp.orb = Orb; mp.beam = Beam; mp.scatter = Scatter; mp.burst = Burst;
                mp.drainer = Obj("Drainer", g.transform, Vector3.zero).AddComponent<LineRenderer>();
                mp.spawnPoint = magicSpawn.transform;
                mp.magicSpawn = magicSpawn.transform;
                mp.rightHand = rightHand.transform;
                mp.leftHand = leftHand.transform;
                // A wand of its own in the right hand, held as a picked-up one is: out of physics.
                WandScript held = UnityEngine.Object.Instantiate(Wands[0], rightHand.transform).GetComponent<WandScript>();
                held.name = Wands[0].name;
                held.pickedUp = true;
                held.GetComponent<Rigidbody>().isKinematic = true;
                foreach (Collider c in held.GetComponents<Collider>()) c.enabled = false;
                mp.activeWand = held.gameObject;
            }
            Obj("Player Camera Pivot", g.transform, new Vector3(0, 1, 0));
            return g;
        }

        /// <summary>A level: ground, a drainable rock (ColorChanger), a drainable statue (Tinkercad) on odd levels, a wand and a potion.</summary>
        static GameObject Level(string name, int n)
        {
            GameObject level = new GameObject(name);
            Cube("Ground", level.transform, new Vector3(0, -0.5f, 0), new Vector3(380, 1, 380), new Color(0.2f, 0.6f, 0.2f), true);
            GameObject rock = Cube("Rock", level.transform, new Vector3(10, 5, 10), Vector3.one * 10, new Color(0.5f + 0.05f * n, 0.3f, 0.2f), true);
            rock.AddComponent<ColorChanger>();
            if (n % 2 == 1)
            {
                GameObject statue = Obj("Statue", level.transform, new Vector3(-10, 1, 10));
                Cube("Part 1", statue.transform, Vector3.zero, Vector3.one * 2, Color.yellow, false);
                Cube("Part 2", statue.transform, new Vector3(0, 2, 0), Vector3.one * 2, Color.cyan, false);
                statue.AddComponent<Tinkercad>();
            }
            PlaceItem(Wands[n % Wands.Count], level.transform, new Vector3(0, 0.6f, 5));
            PlaceItem(Potions[n % Potions.Count], level.transform, new Vector3(5, 0.6f, 0));
            return level;
        }

        public static void PlaceItem(GameObject prefab, Transform parent, Vector3 localPosition)
        {
            GameObject item = UnityEngine.Object.Instantiate(prefab, parent);
            item.name = prefab.name;
            item.transform.localPosition = localPosition;
            item.GetComponent<PhotonView>().ViewID = ++viewIds;
        }
    }
}
