// Jobs 1, 2, 3, 12, 13, 14 and 19: the lobby, the match start and drop, moving and looking, the map, emotes,
// Tutorial Island's prompts and the chat helpers; with the rules they rest on (the seed, the grid, READY).
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LobbyAndMapTests : Play
    {
        /// <summary>
        /// Unboxes the local player's READY custom property, so that property must already hold a
        /// bool when a test reads it.
        /// </summary>
        static bool Ready { get { return (bool)PhotonNetwork.LocalPlayer.CustomProperties["READY"]; } }

        /// <summary>
        /// Checks both halves of the name. StartGame called before joining sends no RPC. Join alone
        /// leaves the client in the Launcher scene with its player spawned and the lobby panels
        /// shown.
        /// </summary>
        [Fact]
        public void JoinConnectsAndWaitsInTheLobbyAndOnlyTheMasterStarts()
        {
            Start();
            Find("Launcher").GetComponent<Launcher>().StartGame();   // offline: not the master
            Run("frames 2");
            // An empty RPC list after two frames shows that a client that is not the master cannot
            // start the match.
            Assert.Empty(PhotonNetwork.SentRpcs);
            Run("click Join", "frames 5", "show");
            Assert.True(PhotonNetwork.InRoom);
            Assert.False(Find("Join Panel").activeSelf);
            Assert.True(Find("Gameplay").activeSelf && Find("Lobby Panel").activeSelf);
            Assert.NotNull(Me);
            // The health line is looked up among the lines the host printed after the show
            // command.
            Assert.Contains("Health Text: 100 / 100", Lines);
            Assert.Equal("Launcher", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void StartLoadsTheSeedsLevelsAndDropsThePlayerAboveThePin()
        {
            Start();
            // Bob joins as a second client before Start, and one frame after the click the island
            // scene is already active.
            Run("click Join", "frames 5", "join Bob", "click Start", "frames 1");
            Assert.Equal("GameIsland", SceneManager.GetActiveScene().name);
            // Single also checks that the seed was sent exactly once, and its first argument must
            // equal the seed GameGenerator keeps.
            int seed = (int)PhotonNetwork.SentRpcs.Single(r => r.Method == "SetRandomSeed").Args[0];
            Assert.Equal(seed, GameGenerator.GetOldRandomSeed());
            // Nine distinct child names under the generator means nine different levels were
            // placed.
            Assert.Equal(9, Find("Game Generator").transform.Cast<Transform>().Select(t => t.name).Distinct().Count());
            // READY stays false and the loading screen stays up until the build finishes. After
            // 1.5 s both have flipped and the big map is open.
            Assert.False(Ready);
            Assert.True(Find("Loading Screen").activeSelf);

            Run("wait 1.5");
            Assert.True(Ready);
            Assert.False(Find("Loading Screen").activeSelf);
            Assert.True(Find("Big Map").activeSelf);
            // Screen point (960, 540) is the world origin, at 1.625 world units per pixel. So
            // (1060, 640) pins world x = z = 100 × 1.625 = 162.5.
            Run("mouse 1060 640", "press Mouse0", "frames 1", "wait 18");
            // Eighteen seconds in, the drop has not happened yet. The loop then steps through up
            // to 300 single frames until the player exists.
            Assert.Null(Me);
            Assert.Null(Object.FindObjectOfType<Llama>());
            for (int i = 0; Me == null && i < 300; i++) Run("frames 1");
            Assert.NotNull(Me);
            // The player appears at height 150 directly above the pin, within 0.2 on each axis.
            Assert.Equal(new Vector3(162.5f, 150, 162.5f), Me.transform.position, new Near(0.2f));
            Assert.NotNull(Object.FindObjectOfType<Llama>());
            Assert.False(Find("Big Map").activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Resending the same seed must rebuild the same set. READY drops to false and returns
        /// within ten frames. The new children come after the nine already there, so skipping nine
        /// compares them with the old names in the same order.
        /// </summary>
        [Fact]
        public void TheSameSeedPlacesTheSameLevelsAndTheGridSetsReadyAgain()
        {
            StartMatchWithBob();
            GameGenerator generator = Find("Game Generator").GetComponent<GameGenerator>();
            string[] levels = generator.transform.Cast<Transform>().Select(t => t.name).ToArray();

            // The rpc command delivers SetRandomSeed carrying the seed the first start stored.
            Run("rpc 1 SetRandomSeed " + GameGenerator.GetOldRandomSeed());
            Assert.False(Ready);
            Run("frames 10");
            Assert.True(Ready);
            Assert.Equal(levels, generator.transform.Cast<Transform>().Skip(9).Select(t => t.name));
        }

        /// <summary>
        /// After 120 frames of settling, 60 frames of D move the player 8 units. Sixty more frames
        /// with LeftShift bring the total to 23, so sprinting covers 15 units in the same time.
        /// </summary>
        [Fact]
        public void MoveSprintJumpAndLook()
        {
            Start();
            Run("click Join", "frames 120");
            Vector3 start = Me.transform.position;
            Run("hold D", "frames 60");
            Assert.Equal(start.x + 8, Me.transform.position.x, 1);
            Run("hold LeftShift", "frames 60");
            Assert.Equal(start.x + 23, Me.transform.position.x, 1);
            // A jump must rise more than 0.5 within 10 frames and land back at the start height
            // within 90 more. The camera pivot follows the player in x and z.
            Run("release D", "release LeftShift", "press Space", "frames 10");
            Assert.True(Me.transform.position.y > start.y + 0.5f);
            Run("frames 90");
            Assert.Equal(start.y, Me.transform.position.y, 2);
            Transform pivot = GameObject.FindGameObjectWithTag("Camera Pivot").transform;
            Assert.Equal(Me.transform.position.x, pivot.position.x, 3);
            Assert.Equal(Me.transform.position.z, pivot.position.z, 3);

            Run("hold I", "frames 120");
            Assert.Equal(-65f, Me.pivotRotation.x);
            Run("release I", "axis \"Mouse Y\" -100", "axis \"Mouse X\" 5", "frames 2");
            Assert.Equal(35f, Me.pivotRotation.x);
            Assert.Equal(Me.pivotRotation.y, pivot.eulerAngles.y, 2);
        }

        /// <summary>
        /// The minimap marker and camera follow the player in x and z. M opens the big map, where a
        /// click at (100, 100) places no pin but a click at (760, 340) does. Mouse1 removes the
        /// pin, and M then closes the map and clears toggleMap.
        /// </summary>
        [Fact]
        public void TheMapFollowsOpensAndTakesAPinOnlyInsideTheBigMap()
        {
            StartMatchWithBob();
            MapScript map = Object.FindObjectOfType<MapScript>();
            Assert.InRange(Me.transform.position.x, -500, 499);   // no pin: a random point
            Run("hold W", "frames 30", "release W", "frames 1");
            Vector3 me = Me.transform.position;
            Assert.Equal(new Vector2(me.x, me.z), new Vector2(map.marker.position.x, map.marker.position.z));
            Assert.Equal(new Vector2(me.x, me.z), new Vector2(map.miniCam.transform.position.x, map.miniCam.transform.position.z));
            Assert.True(map.marker.gameObject.activeSelf);

            Run("press M", "frames 1");
            Assert.True(Find("Big Map").activeSelf && map.bigCam.gameObject.activeSelf);
            Run("mouse 100 100", "press Mouse0", "frames 2");
            Assert.False(map.HasPinBeenPlaced());
            Run("mouse 760 340", "press Mouse0", "frames 1");
            Assert.True(map.HasPinBeenPlaced());
            // Using the drop's scale, (760 − 960) × 1.625 = −325 and (340 − 540) × 1.625 = −325,
            // so the pin lands at world (−325, 0, −325).
            Assert.Equal(new Vector3(-325, 0, -325), map.GetWorldPositionOfPin(), new Near(0.05f));
            Assert.True(Find("Pin").activeSelf);
            Run("press Mouse1", "frames 1");
            Assert.False(map.HasPinBeenPlaced());
            Run("press M", "frames 1");
            Assert.False(Find("Big Map").activeSelf || MapScript.toggleMap);
        }

        /// <summary>
        /// B toggles the wheel. Choosing Emote Spin closes it, sets Dance Number to 2 and fires
        /// Start Dancing. Pressing W then ends the emote with Stop Dancing and a zero weight on
        /// animator layer 4.
        /// </summary>
        [Fact]
        public void TheWheelStartsAnEmoteAndAKeyStopsIt()
        {
            StartMatchWithBob();
            Run("press B", "frames 2");
            Assert.True(Find("Wheel").activeSelf);
            Run("press B", "frames 2");
            Assert.False(Find("Wheel").activeSelf);
            Run("press B", "frames 1", "click \"Emote Spin\"", "frames 1");
            Assert.False(Find("Wheel").activeSelf || AnimationWheel.toggleWheel);
            Assert.Equal(2, Me.anim.GetInteger("Dance Number"));
            Assert.Contains("Start Dancing", Me.anim.TriggersSet);
            Assert.True(AnimationWheel.emoteActive);
            Run("press W", "frames 2");
            Assert.False(AnimationWheel.emoteActive);
            Assert.Contains("Stop Dancing", Me.anim.TriggersSet);
            Assert.Equal(0f, Me.anim.GetLayerWeight(4));
        }

        /// <summary>
        /// The tutorial player starts at x 72, z 105. Fifty frames of W and 65 of D carry it into
        /// Prompt 1's volume, which shows that prompt and the bars and hides Prompt 0, the
        /// inventory and the map UI. Sixty frames of S take it back out.
        /// </summary>
        [Fact]
        public void TutorialPromptsShowInsideTheirVolumeOnly()
        {
            Start("Tutorial Island");
            Run("frames 1");
            PlayerBase player = Object.FindObjectOfType<PlayerBase>();
            Assert.Equal(72f, player.transform.position.x);
            Assert.Equal(105f, player.transform.position.z);
            Run("hold W", "frames 50", "release W", "hold D", "frames 65", "release D", "frames 1");
            Assert.True(Find("Prompt 1").activeSelf && Find("Bars").activeSelf);
            Assert.False(Find("Prompt 0").activeSelf || Find("Inventory").activeSelf || Find("Map UI").activeSelf);
            Run("hold S", "frames 60", "release S", "frames 1");
            Assert.False(Find("Prompt 1").activeSelf || Find("Bars").activeSelf);
        }

        /// <summary>
        /// Covers the channel button, the warning shown while no chat AppId is set, and the hover
        /// colours of the send label.
        /// </summary>
        [Fact]
        public void ChatHelpersShowTheChannelTheAppIdWarningAndHoverColours()
        {
            Start();
            Run("frames 2", "click \"Channel Lobby\"", "enter \"Send Label\"");
            Assert.Equal("Lobby", Find("Channel Text").GetComponent<UnityEngine.UI.Text>().text);
            Assert.StartsWith("<Color=Red>WARNING:", Find("AppId Warning").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Single(Engine.SceneComponents<EventSystem>());
            Assert.Null(Find("Chat Editor Note"));
            UnityEngine.UI.Text send = Find("Send Label").GetComponent<UnityEngine.UI.Text>();
            // Entering the label turns it black and leaving turns it white. Once the Send button
            // is not interactable, entering leaves it white.
            Assert.Equal(Color.black, send.color);
            Run("exit \"Send Label\"");
            Assert.Equal(Color.white, send.color);

            Find("Send").GetComponent<UnityEngine.UI.Button>().interactable = false;
            Run("enter \"Send Label\"");
            Assert.Equal(Color.white, send.color);
            // Setting the chat AppId in the Photon settings clears the warning to an empty string
            // by the next frame.
            Run("set PhotonServerSettings AppSettings AppIdChat my-chat-id", "frames 1");
            Assert.Equal("", Find("AppId Warning").GetComponent<UnityEngine.UI.Text>().text);
        }

        /// <summary>
        /// Compares vectors with a tolerance on each axis separately.
        /// </summary>
        sealed class Near : System.Collections.Generic.IEqualityComparer<Vector3>
        {
            readonly float d;
            public Near(float d) { this.d = d; }
            public bool Equals(Vector3 a, Vector3 b) { return Mathf.Abs(a.x - b.x) <= d && Mathf.Abs(a.y - b.y) <= d && Mathf.Abs(a.z - b.z) <= d; }
            /// <summary>
            /// A constant hash keeps GetHashCode consistent with this tolerance-based Equals.
            /// Vectors within the tolerance of each other must hash alike, and no finer hash can
            /// guarantee that.
            /// </summary>
            public int GetHashCode(Vector3 v) { return 0; }
        }
    }
}
