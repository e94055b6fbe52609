// The three scenes (0 Launcher, 1 GameIsland, 2 Tutorial Island), built in code from the project's components,
// holding the objects the scripts look up (their tags and inspector references) and what the jobs stand on.
using System.Collections.Generic;
using System.Linq;
using Photon.Chat.UtilityScripts;
using Photon.Pun;
using TMPro;
using UnityEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Assets;

namespace Host
{
    public static class Scenes
    {
        public static void Build(string name)
        {
            if (name == "Launcher") Launcher();
            else if (name == "GameIsland") GameIsland();
            else if (name == "Tutorial Island") TutorialIsland();
        }

        static void Launcher()
        {
            Cube("Lobby Ground", null, new Vector3(0, 190, 0), new Vector3(60, 1, 60), Color.gray, true);
            GameObject rock = Cube("Lobby Rock", null, new Vector3(0, 193, 12), Vector3.one * 4, new Color(0.8f, 0.3f, 0.2f), true);
            rock.AddComponent<ColorChanger>();
            rock.AddComponent<MaterialDrainValue>();
            // Below the lobby: a player who walks off its edge is put back above it.
            BoxCollider outOfBounds = Obj("Out Of Bounds", null, new Vector3(0, 150, 0)).AddComponent<BoxCollider>();
            outOfBounds.isTrigger = true;
            outOfBounds.size = new Vector3(1000, 20, 1000);
            outOfBounds.gameObject.AddComponent<OutOfBounds>();
            CameraPivot();
            GameGenerator generator = Generator(new Vector3(-30, 190, -30), new Vector3(60, 20, 60));

            GameObject ui = Ui("Canvas", null, Vector2.zero);
            GameObject gameplay = Ui("Gameplay", ui.transform, Vector2.zero);
            Hud(gameplay.transform);
            gameplay.SetActive(false);
            GameObject join = Ui("Join Panel", ui.transform, Vector2.zero);
            GameObject lobby = Ui("Lobby Panel", ui.transform, Vector2.zero);
            lobby.SetActive(false);
            GameObject launcherObject = new GameObject("Launcher");
            LobbyPanelHandler panels = launcherObject.AddComponent<LobbyPanelHandler>();
            panels.joinPanelHolder = join;
            panels.gameplayHolder = gameplay;
            panels.lobbyHolder = lobby;
            Launcher launcher = launcherObject.AddComponent<Launcher>();
            launcher.lobbyPanelHandler = panels;
            launcher.gameGenerator = generator;
            Button("Join", join.transform, new Vector2(0, 0), launcher.Join);
            Button("Start", lobby.transform, new Vector2(0, -200), launcher.StartGame);
            Chat(ui.transform);
            EditorTools();
        }

        /// <summary>Objects that carry the editor tools (they act in the editor: `--edit`).</summary>
        static void EditorTools()
        {
            CreateLevelPrefab creator = new GameObject("Level Creator").AddComponent<CreateLevelPrefab>();
            creator.defaultLevel = (GameObject)AssetDatabase.Assets["Assets/Do Not Edit OR Delete/Default Level.prefab"];
            SnapNScale snap = Cube("Snap Cube", null, new Vector3(20, 192, 0), Vector3.one, Color.white, false).AddComponent<SnapNScale>();
            (snap.xPos, snap.yPos) = (20, 192);
            SetAsLastScript last = new GameObject("Last Object").AddComponent<SetAsLastScript>();
            last.myChildren.Add(Obj("Listed Child", last.transform, Vector3.zero).transform);
            Obj("Unlisted Child", last.transform, Vector3.zero);
        }

        static void GameIsland()
        {
            Cube("Island Ground", null, new Vector3(0, -0.51f, 0), new Vector3(1300, 1, 1300), new Color(0.8f, 0.7f, 0.4f), true);
            Transform pivot = CameraPivot();
            Generator(new Vector3(-610, 0, -610), new Vector3(1220, 30, 1220));

            GameObject manager = new GameObject("Game Manager") { tag = "Game Manager" };
            GameObject gameplayCanvas = Ui("Gameplay Canvas", manager.transform, Vector2.zero);
            GameObject spectatorCanvas = Ui("Spectator Canvas", manager.transform, Vector2.zero);
            GameObject gameoverCanvas = Ui("Game Over Canvas", manager.transform, Vector2.zero);
            Hud(gameplayCanvas.transform);
            CanvasHandler canvases = manager.AddComponent<CanvasHandler>();
            canvases.gameplayCanvas = gameplayCanvas;
            canvases.spectatorCanvas = spectatorCanvas;
            canvases.gameoverCanvas = gameoverCanvas;
            CircleTimeDisplay timer = manager.AddComponent<CircleTimeDisplay>();
            timer.circleTimerGameplayText = Tmp("Storm Timer", gameplayCanvas.transform);
            timer.circleTimerSpectatorText = Tmp("Spectator Storm Timer", spectatorCanvas.transform);
            timer.backgroundColor = Ui("Storm Timer Background", gameplayCanvas.transform, new Vector2(0, 500)).AddComponent<Image>();
            timer.waitingColor = Color.white;
            timer.activeColor = Color.red;
            RoundOverDisplay roundOver = manager.AddComponent<RoundOverDisplay>();
            roundOver.canvasHandler = canvases;
            roundOver.resultText = Tmp("Result", gameoverCanvas.transform);
            DefeatedCounterDisplay defeated = manager.AddComponent<DefeatedCounterDisplay>();
            defeated.defeatedPlayersCountGameplayText = Tmp("Defeated Count", gameplayCanvas.transform);
            defeated.defeatedPlayersCountSpectatorText = Tmp("Spectator Defeated Count", spectatorCanvas.transform);
            PlayersRemainingDisplay remaining = manager.AddComponent<PlayersRemainingDisplay>();
            remaining.playersRemainingGameplayText = Tmp("Players Remaining", gameplayCanvas.transform);
            remaining.playersRemainingSpectatorText = Tmp("Spectator Players Remaining", spectatorCanvas.transform);
            GameObject loading = Ui("Loading Screen", null, Vector2.zero);
            GameObject loadingImage = Ui("Loading Image", loading.transform, Vector2.zero);
            loadingImage.AddComponent<Image>();
            loadingImage.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "Loading Frame 1" };
            loadingImage.AddComponent<LoadingScreenAnimation>();
            StartMatch startMatch = manager.AddComponent<StartMatch>();
            startMatch.playerPrefab = Player;
            startMatch.llamaPrefab = LlamaPrefab;
            startMatch.wandPrefabs = Wands.ToArray();
            startMatch.StaticLoadingScreen = loading;
            GameLogicManager logic = manager.AddComponent<GameLogicManager>();
            logic.playersRemainingDisplay = remaining;
            logic.roundOverDisplay = roundOver;
            logic.startMatch = startMatch;
            manager.AddComponent<PhotonDebugger>();

            Map(gameplayCanvas.transform);
            Wheel(gameplayCanvas.transform);

            GameObject storm = Obj("Storm", null, new Vector3(0, -150, 0));
            storm.transform.localScale = new Vector3(1300, 100, 1300);
            GameObject circle = Obj("Storm Circle", storm.transform, Vector3.zero);
            BoxCollider stormVolume = circle.AddComponent<BoxCollider>();
            stormVolume.isTrigger = true;
            stormVolume.size = new Vector3(1, 10, 1);
            circle.layer = LayerMask.NameToLayer("Ignore Raycast");   // the map's pin, aiming and the drop rays pass through
            View(circle);
            CircleScript circleScript = circle.AddComponent<CircleScript>();
            circleScript.stormTimes = new List<int> { 60, 45, 30, 20, 15 };
            circleScript.smog = Obj("Smog", null, Vector3.zero);

            BoxCollider outOfBounds = Obj("Out Of Bounds", null, new Vector3(0, -60, 0)).AddComponent<BoxCollider>();
            outOfBounds.isTrigger = true;
            outOfBounds.size = new Vector3(4000, 20, 4000);
            outOfBounds.gameObject.AddComponent<OutOfBounds>();

            GameObject chest = Cube("Loot Chest", null, new Vector3(0, 0.5f, 20), new Vector3(2, 1, 1.5f), new Color(0.5f, 0.3f, 0.1f), false);
            chest.tag = "LootChest";
            BoxCollider reach = chest.AddComponent<BoxCollider>();
            reach.isTrigger = true;
            reach.size = new Vector3(3, 4, 4);
            chest.AddComponent<LootChestScript>();
            // Six Mini potions in a row beside the chest, all in reach from (9.25, 0, 20): a Mini stack holds five.
            for (int i = 0; i < 6; i++) PlaceItem(Potions[0], null, new Vector3(8 + 0.5f * i, 0.3f, 21.5f));

            GameObject disco = Cube("Disco Ball", null, new Vector3(0, 20, 0), Vector3.one * 3, Color.white, false);
            DiscoBall discoBall = disco.AddComponent<DiscoBall>();
            for (int i = 0; i < 3; i++) discoBall.lights.Add(Obj("Disco Light " + (i + 1), disco.transform, Vector3.zero).AddComponent<Light>());

            GameObject grass = Cube("Grass", null, new Vector3(0, 0.1f, -20), new Vector3(10, 0.2f, 10), Color.green, false);
            Material grassMat = Mat(Color.green, "Custom/Grass");
            grassMat.SetVector("_WaveAndDistance", new Vector4(12, 3.6f, 1, 1));
            grass.GetComponent<MeshRenderer>().sharedMaterial = grassMat;
            grass.AddComponent<AxeyWorksMobileDistortion>();
        }

        static void TutorialIsland()
        {
            // Its top at -1: the feet of the test player LevelTester spawns at (72, 0, 105).
            Cube("Tutorial Ground", null, new Vector3(72, -1.5f, 105), new Vector3(100, 1, 100), new Color(0.2f, 0.6f, 0.2f), true);
            GameObject rock = Cube("Tutorial Rock", null, new Vector3(72, 2, 120), Vector3.one * 4, new Color(0.3f, 0.3f, 0.9f), true);
            rock.AddComponent<ColorChanger>();
            rock.AddComponent<MaterialDrainValue>();
            CameraPivot();
            GameObject ui = Ui("Canvas", null, Vector2.zero);
            GameObject hud = Hud(ui.transform);
            GameObject mapUi = Ui("Map UI", ui.transform, new Vector2(800, 400));

            TutorialIsland island = new GameObject("Tutorial Island").AddComponent<TutorialIsland>();
            island.barsUI = hud.transform.Find("Bars").gameObject;
            island.inventoryUI = hud.transform.Find("Inventory").gameObject;
            island.mapUI = mapUi;
            string[] tips = { "Welcome to the island!", "These bars show your health, mana and energy.", "M opens the map.", "Walk to a wand and press E to pick it up.", "1-5 or the scroll wheel switch items; F drops one." };
            for (int i = 0; i < tips.Length; i++)
            {
                GameObject prompt = Ui("Prompt " + i, ui.transform, new Vector2(0, 300));
                prompt.AddComponent<Text>().text = tips[i];
                prompt.SetActive(false);
                island.prompts.Add(prompt);
                BoxCollider volume = Obj("Prompt Volume " + i, null, new Vector3(72 + 10 * i, 1, 112)).AddComponent<BoxCollider>();
                volume.isTrigger = true;
                volume.size = new Vector3(6, 4, 6);
                volume.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast"); // aiming (cast, drain) passes through
                volume.gameObject.AddComponent<PopUpPrompt>().tootNum = i;
            }
            new GameObject("Level Tester").AddComponent<LevelTester>().testPlayer = TestPlayer;
        }

        // ---- shared pieces ----
        static Transform CameraPivot()
        {
            GameObject pivot = Obj("Camera Pivot", null, new Vector3(0, 1, 0), "Camera Pivot");
            GameObject cam = Obj("Main Camera", pivot.transform, new Vector3(1f, 0.5f, -4f), "MainCamera");
            cam.AddComponent<Camera>().fieldOfView = 60;
            cam.AddComponent<BasicCameraBehaviour>();
            cam.AddComponent<SphereCollider>().isTrigger = true;
            cam.GetComponent<SphereCollider>().radius = 0.2f;
            cam.AddComponent<Rigidbody>().isKinematic = true;
            return pivot.transform;
        }

        /// <summary>The generator with the scene's copy of the assets, the grid, and the build objects.</summary>
        static GameGenerator Generator(Vector3 gridCorner, Vector3 gridSize)
        {
            GameObject grid = Obj("Grid Handler", null, gridCorner);
            GridHandler gridHandler = grid.AddComponent<GridHandler>();
            gridHandler.size = gridSize;
            gridHandler.cellSize = 5f;

            GameObject g = new GameObject("Game Generator");
            PhotonView view = g.AddComponent<PhotonView>();
            view.ViewID = 1;
            GameGenerator generator = g.AddComponent<GameGenerator>();
            generator.gridHandler = gridHandler;
            generator.generator.levels.AddRange(Prefabs("Assets/Levels/"));
            generator.generator.testLevels.AddRange(Prefabs("Assets/Do Not Edit OR Delete/Test Levels/"));
            generator.generator.hairStyles.AddRange(Prefabs("Assets/Hairstyles/"));
            generator.generator.wands.AddRange(Wands);
            generator.generator.hairColors.AddRange(AssetDatabase.Assets.Where(a => a.Key.StartsWith("Assets/HairColors/")).Select(a => (Material)a.Value));
            generator.generator.playerTextures.AddRange(AssetDatabase.Assets.Where(a => a.Key.StartsWith("Assets/Textures/Player Textures/")).Select(a => (Texture)a.Value));
            generator.potions.AddRange(Potions);

            GameObject handler = new GameObject("Build Handler") { tag = "BuildHandler" };
            Block floor = handler.AddComponent<Floor>(), wall = handler.AddComponent<Wall>(), ramp = handler.AddComponent<Ramp>();
            (floor.blockObject, floor.blockGizmo, floor.coasts) = (FloorBlock, FloorGizmo, 10);
            (wall.blockObject, wall.blockGizmo, wall.coasts) = (WallBlock, WallGizmo, 10);
            (ramp.blockObject, ramp.blockGizmo, ramp.coasts) = (RampBlock, RampGizmo, 15);
            BuildHandler buildHandler = handler.AddComponent<BuildHandler>();
            buildHandler.gridHandler = gridHandler;

            GameObject manager = new GameObject("Build Manager") { tag = "Build Manager" };
            manager.AddComponent<PhotonView>().ViewID = 2;
            manager.AddComponent<Build>().buildHandler = buildHandler;
            return generator;
        }

        static IEnumerable<GameObject> Prefabs(string folder)
        {
            return AssetDatabase.Assets.Where(a => a.Key.StartsWith(folder) && a.Value is GameObject).Select(a => (GameObject)a.Value);
        }

        public static GameObject Ui(string name, Transform parent, Vector2 anchoredPosition)
        {
            GameObject g = new GameObject(name, typeof(RectTransform));
            if (parent != null) g.transform.SetParent(parent, false);
            ((RectTransform)g.transform).anchoredPosition = anchoredPosition;
            return g;
        }

        static Text Label(string name, Transform parent, Vector2 at, string tag = null, string text = "")
        {
            GameObject g = Ui(name, parent, at);
            if (tag != null) g.tag = tag;
            Text t = g.AddComponent<Text>();
            t.text = text;
            return t;
        }

        static TMP_Text Tmp(string name, Transform parent) { return Ui(name, parent, Vector2.zero).AddComponent<TextMeshProUGUI>(); }

        static Button Button(string name, Transform parent, Vector2 at, UnityEngine.Events.UnityAction onClick)
        {
            Button b = Ui(name, parent, at).AddComponent<Button>();
            b.onClick.AddListener(onClick);
            Label(name + " Label", b.transform, Vector2.zero, null, name);
            return b;
        }

        /// <summary>The gameplay HUD: tagged bars and texts, the selection border, the pickup prompt, the inventory bar, the hit marker.</summary>
        static GameObject Hud(Transform parent)
        {
            GameObject hud = Ui("HUD", parent, Vector2.zero);
            GameObject bars = Ui("Bars", hud.transform, new Vector2(-700, -450));
            string[] names = { "Health", "Mana", "Energy" };
            for (int i = 0; i < 3; i++)
            {
                Ui(names[i] + " Bar", bars.transform, new Vector2(0, 40 * i)).tag = names[i] + " Bar";
                Label(names[i] + " Text", bars.transform, new Vector2(260, 40 * i), names[i] + " Text");
            }
            GameObject inventory = Ui("Inventory", hud.transform, new Vector2(0, -450));
            Ui("Selection Border", inventory.transform, Vector2.zero).tag = "Selection Border";
            ItemDisplays displays = inventory.AddComponent<ItemDisplays>();
            displays.slots = new Transform[6];
            displays.amountTexts = new Text[6];
            for (int i = 0; i < 6; i++)
            {
                displays.slots[i] = Ui("Slot " + (i + 1), inventory.transform, new Vector2(-240 + 50 * i, 60)).transform;
                displays.amountTexts[i] = Label("Slot " + (i + 1) + " Amount", displays.slots[i], new Vector2(15, -15));
            }
            GameObject itemUi = Ui("Item UI", hud.transform, new Vector2(300, -200));
            itemUi.tag = "Item UI";
            ItemUI prompt = itemUi.AddComponent<ItemUI>();
            prompt.prompt = Ui("Item Prompt", itemUi.transform, Vector2.zero);
            prompt.itemNameText = Label("Item Name", prompt.prompt.transform, new Vector2(0, 20));
            prompt.itemStatsText = Label("Item Stats", prompt.prompt.transform, new Vector2(0, -20));
            prompt.prompt.SetActive(false);
            GameObject hit = Ui("Hit Marker", hud.transform, Vector2.zero);
            hit.tag = "HitMarker";
            HitMarker marker = hit.AddComponent<HitMarker>();
            marker.marker = Label("Hit Marker Cross", hit.transform, Vector2.zero, null, "X").gameObject;
            return hud;
        }

        static void Map(Transform canvas)
        {
            MapScript map = new GameObject("Map").AddComponent<MapScript>();
            map.miniUI = Ui("Mini Map", canvas, new Vector2(800, 400));
            map.bigUI = Ui("Big Map", canvas, Vector2.zero);
            map.bigUI.transform.position = new Vector3(960, 540, 0);
            ((RectTransform)map.bigUI.transform).sizeDelta = new Vector2(800, 800);
            map.bigUI.SetActive(false);
            map.pin = Ui("Pin", map.bigUI.transform, Vector2.zero).transform;
            map.marker = Obj("Map Marker", null, new Vector3(0, 300, 0)).transform;
            map.miniMap = new RenderTexture(256, 256, 16);
            map.bigMap = new RenderTexture(800, 800, 16);
            map.miniCam = MapCamera("Mini Map Camera", 100, map.miniMap);
            map.bigCam = MapCamera("Big Map Camera", 650, map.bigMap);
            map.bigCam.gameObject.SetActive(false);
        }

        static Camera MapCamera(string name, float size, RenderTexture target)
        {
            Camera cam = Obj(name, null, new Vector3(0, 500, 0)).AddComponent<Camera>();
            cam.transform.eulerAngles = new Vector3(90, 0, 0);
            cam.orthographic = true;
            cam.orthographicSize = size;
            cam.targetTexture = target;
            return cam;
        }

        static void Wheel(Transform canvas)
        {
            GameObject holder = Ui("Animation Wheel", canvas, Vector2.zero);
            AnimationWheel wheel = holder.AddComponent<AnimationWheel>();
            GameObject ring = Ui("Wheel", holder.transform, Vector2.zero);
            string[] dances = { "Wave", "Spin", "Floss", "Robot" };
            for (int i = 0; i < dances.Length; i++)
            {
                int emote = i + 1;
                Button b = Button("Emote " + dances[i], ring.transform, new Vector2(150 * (i - 1.5f), 0), () => wheel.ActivateEmote(emote));
                wheel.emoteTexts.Add(b.transform.GetChild(0).gameObject);
                PointerEvents hover = b.gameObject.AddComponent<PointerEvents>();
                hover.onEnter.AddListener(() => wheel.DisplayName(b.transform));
                hover.onExit.AddListener(() => wheel.HideName(b.transform));
            }
            ring.SetActive(false);
        }

        static void Chat(Transform canvas)
        {
            GameObject panel = Ui("Chat Panel", canvas, new Vector2(-600, 200));
            ChatGui chat = panel.AddComponent<ChatGui>();
            chat.CurrentChannelText = Label("Channel Text", panel.transform, new Vector2(0, -100));
            panel.AddComponent<EventSystemSpawner>();
            foreach (string channel in new[] { "Region", "Lobby" })
            {
                Text label = Label("Channel " + channel, panel.transform, new Vector2(0, channel == "Region" ? 100 : 60), null, channel);
                label.gameObject.AddComponent<ChannelSelector>().Channel = channel;
            }
            ChatAppIdCheckerUI checker = Ui("AppId Check", panel.transform, new Vector2(0, 200)).AddComponent<ChatAppIdCheckerUI>();
            checker.Description = Label("AppId Warning", checker.transform, Vector2.zero);
            Button send = Button("Send", panel.transform, new Vector2(100, -150), () => { });
            TextButtonTransition hover = send.transform.GetChild(0).gameObject.AddComponent<TextButtonTransition>();
            hover.Selectable = send;
            Ui("Chat Editor Note", panel.transform, Vector2.zero).AddComponent<OnStartDelete>();
        }
    }

    /// <summary>Public calls wired to pointer enter and exit, as a scene's event trigger holds them.</summary>
    public class PointerEvents : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public UnityEngine.Events.UnityEvent onEnter = new UnityEngine.Events.UnityEvent(), onExit = new UnityEngine.Events.UnityEvent();

        public void OnPointerEnter(PointerEventData eventData) { onEnter.Invoke(); }

        public void OnPointerExit(PointerEventData eventData) { onExit.Invoke(); }
    }
}
