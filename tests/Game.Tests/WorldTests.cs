// The world's rules through the host's scenes: draining colour into energy, building, the storm, defeat and the
// win, out of bounds, the looks, and the network message count (jobs 7, 8, 10, 11, 16, 17, 20).
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static System.FormattableString;

namespace Game.Tests
{
    public class WorldTests : Play
    {
        /// <summary>
        /// Reads the label from a UI Text if the object has one, and otherwise from a TextMesh Pro
        /// text. An object with neither fails with an exception.
        /// </summary>
        static string Text(string name)
        {
            GameObject g = Find(name);
            Text text = g.GetComponent<Text>();
            return text ? text.text : g.GetComponent<TMPro.TMP_Text>().text;
        }

        /// <summary>
        /// Reads the _Grayscale value of the object's material. The drain tests expect it to rise
        /// while draining and to reach 1 once an object is fully drained.
        /// </summary>
        static float Gray(string name) { return Find(name).GetComponent<MeshRenderer>().material.GetFloat("_Grayscale"); }

        /// <summary>
        /// Looked up again on every read, so it reflects the current scene.
        /// </summary>
        static BuildHandler Builder { get { return Find("Build Handler").GetComponent<BuildHandler>(); } }

        /// <summary>
        /// Starts the Launcher and joins a room, then runs five frames so the player is in the
        /// lobby.
        /// </summary>
        void Lobby() { Start(); Run("click Join", "frames 5"); }

        /// <summary>From the lobby, a match with the others; the drop is pinned on the map over the object named (plus
        /// dx, dz), or random.</summary>
        void Match(string over, float dx, float dz, params string[] others)
        {
            // Each name joins as another remote client before Start.
            foreach (string other in others) Run("join " + other);
            // Two seconds after Start the loading screen is gone and the big map is open, so the
            // pin click lands on the map.
            Run("click Start", "frames 3", "wait 2");
            if (over != null)
            {
                Vector3 p = Find(over).transform.position + new Vector3(dx, 0, dz);
                // Screen point (960, 540) is the world origin, at 1.625 world units per pixel. So
                // an object at x = 162.5, z = −325 is clicked at (1060, 340). Invariant keeps the
                // decimal point a dot in any culture.
                Run(Invariant($"mouse {960 + p.x / 1.625f} {540 + p.z / 1.625f}"), "press Mouse0");
            }
            // This wait ends 26 s after Start, by which time the drop has landed, the same timing
            // StartMatchWithBob uses.
            Run("wait 24");
        }

        /// <summary>
        /// The player lands beside the statue, offset −1 in x and −8 in z. Ten frames of U grey the
        /// aimed part to between 0.5 and 0.6 while the store still reads 0, and the release then
        /// banks 1.
        /// </summary>
        [Fact]
        public void DrainingGreysTheAimedObjectAndStoresItsEnergyPerColourOnRelease()
        {
            Lobby();
            Match("Statue", -1, -8, "Bob");
            MeshRenderer part = Find("Statue").GetComponentInChildren<MeshRenderer>();
            Run("hold U", "frames 10");
            Assert.InRange(part.material.GetFloat("_Grayscale"), 0.5f, 0.6f);
            Assert.Equal("0 / 500", Text("Energy Text"));
            Run("release U", "frames 2");
            Assert.Equal("1 / 500", Text("Energy Text"));
            // Energy is stored per colour, in the statue's colour order, with an equal amount for
            // each of its two colours.
            Assert.Equal(Find("Statue").GetComponent<Tinkercad>().totalColors, Me.buildEnergies.list.Select(e => e.color));
            Assert.Equal(Me.buildEnergies.list[0].amount, Me.buildEnergies.list[1].amount);

            // One more second of draining greys the part fully and raises the total to 2. A third
            // drain adds nothing because nothing is left to take.
            Run("hold U", "wait 1", "release U", "frames 2");
            Assert.Equal(1f, part.material.GetFloat("_Grayscale"));
            Assert.Equal("2 / 500", Text("Energy Text"));
            Run("hold U", "wait 1", "release U", "frames 2");
            Assert.Equal("2 / 500", Text("Energy Text"));
        }

        /// <summary>
        /// Starting from 499, one second of draining the lobby rock fills the store to exactly 500
        /// but greys the rock only part way. With the store full, a second drain leaves the rock's
        /// greyness unchanged.
        /// </summary>
        [Fact]
        public void TheEnergyStoreStopsAt500()
        {
            Lobby();
            Run("wait 2", "set \"player(Clone)\" PlayerBase gainedEnergy 499", "hold U", "wait 1", "release U", "frames 2");
            Assert.Equal("500 / 500", Text("Energy Text"));
            float gray = Gray("Lobby Rock");
            Assert.InRange(gray, 0.1f, 0.5f);
            Run("hold U", "wait 1", "release U", "frames 2");
            Assert.Equal(gray, Gray("Lobby Rock"));
        }

        /// <summary>
        /// Builds a wall on the aimed node from the drained energy, checks its cost and its network
        /// message, then shoots it down.
        /// </summary>
        [Fact]
        public void ABlockIsBuiltOnTheAimedNodeAndShotsWearItDown()
        {
            Lobby();
            Match("Extraordinary Orb Wand", 0, 0, "Bob");
            // The wand's level has its rock 10 to the right and 5 ahead: take the wand, face the rock, drain it, step back.
            Run("press E", "frames 2", "hold W", "frames 37", "release W", "axis \"Mouse X\" 1", "frames 18", "axis \"Mouse X\" 0",
                "hold U", "wait 3", "release U", "frames 2", "hold S", "frames 30", "release S");
            // The drained rock yields between 12 and 13 energy, enough for a block that costs 10.
            float energy = Me.buildEnergies.TotalEnergy();
            Assert.InRange(energy, 12f, 13f);
            // Q enters build mode and Alpha2 picks the piece the RPC reports as type 2. One scroll
            // step leaves it at 270 degrees, and H builds it.
            Run("press Q", "frames 1", "press Alpha2", "axis \"Mouse ScrollWheel\" 1", "frames 3", "axis \"Mouse ScrollWheel\" 0", "press H", "frames 1");
            GridNode node = Builder.GetGridNode();
            GameObject wall = node.block;
            Run("frames 30");
            // The wall sits at the node's centre with a yaw of 270 and costs exactly 10. One
            // buffered RPC to the others carries the node index, the angle and the piece type as
            // arrays.
            Assert.Equal("Wall Block(Clone)", wall.name);
            Assert.Equal(node.center, wall.transform.position);
            Assert.Equal(270f, wall.transform.eulerAngles.y, 1);
            Assert.Equal(energy - 10, Me.buildEnergies.TotalEnergy(), 3);
            Assert.Equal(1, Count(Invariant($"RPC NetworkBuiltObjects -> OthersBuffered ([{node.index}], [270], [2]")));

            // Back out of build mode, one shot leaves the wall at 90 health, and one RPC reports
            // the node index with damage 10. Further shots every 0.5 s, at most 40, must destroy
            // the wall and clear the node.
            Run("press Q", "frames 2", "press Mouse0", "frames 30");
            Assert.Equal(90f, wall.GetComponent<BlockHealth>().health);
            Assert.Equal(1, Count(Invariant($"[{node.index}], [10], [], [])")));
            for (int i = 0; i < 40 && wall; i++) Run("press Mouse0", "wait 0.5");
            Assert.False(wall);
            Assert.Null(node.block);
        }

        /// <summary>
        /// Ten energy does not pay a cost of 10, so nothing is built. With 30 the floor is built
        /// and 20 remain. Pressing H again on the taken node builds nothing and spends nothing.
        /// </summary>
        [Fact]
        public void BuildingNeedsMoreEnergyThanTheCostAndAFreeNodeWhileArrivingBlocksCostNothing()
        {
            Lobby();
            Match("Extraordinary Orb Wand", 0, 0, "Bob");
            Me.buildEnergies.list.Add(new Energy(Color.red, 10));
            Run("press Q", "hold K", "frames 8", "release K", "press H", "frames 2");
            GridNode node = Builder.GetGridNode();
            Assert.Null(node.block);
            Me.buildEnergies.list.Add(new Energy(Color.blue, 20));
            Run("press H", "frames 2");
            Assert.Equal("Floor Block(Clone)", node.block.name);
            Assert.Equal(20f, Me.buildEnergies.TotalEnergy(), 3);
            Run("press H", "frames 2");
            Assert.Equal(20f, Me.buildEnergies.TotalEnergy(), 3);

            // A block that arrives by RPC from another client builds a ramp (type 0) at yaw 90 on
            // the next node, and this player's energy is unchanged.
            GridNode other = Find("Grid Handler").GetComponent<GridHandler>().GetGridNode(node.index + 1);
            Run(Invariant($"rpc 2 NetworkBuiltObjects {other.index} 90 0 - - - -"), "frames 1");
            Assert.Equal("Ramp Block(Clone)", other.block.name);
            Assert.Equal(90f, other.block.transform.eulerAngles.y, 1);
            Assert.Equal(20f, Me.buildEnergies.TotalEnergy(), 3);

            // The fourth and fifth arguments name a node and a damage amount. Damage of 60 leaves
            // the floor at 40, 40 more removes it, and the freed node can be built on again for
            // 10.
            Run(Invariant($"rpc 2 NetworkBuiltObjects - - - {node.index} 60 - -"), "frames 1");
            Assert.Equal(40f, node.block.GetComponent<BlockHealth>().health);
            Run(Invariant($"rpc 2 NetworkBuiltObjects - - - {node.index} 40 - -"), "frames 1");
            Assert.Null(node.block);
            Run("press H", "frames 2");
            Assert.Equal("Floor Block(Clone)", node.block.name);
            Assert.Equal(10f, Me.buildEnergies.TotalEnergy(), 3);
        }

        /// <summary>
        /// The timer starts somewhere in 0:30–0:39 on a white background, with no smog.
        /// </summary>
        [Fact]
        public void TheStormCountsDownShrinksStageByStageAndHurtsOutside()
        {
            StartMatchWithBob();
            Image background = Find("Storm Timer Background").GetComponent<Image>();
            Assert.Matches("^0:3[0-9]$", Text("Storm Timer"));
            Assert.Equal(Color.white, background.color);
            Assert.False(Find("Smog").activeSelf);
            // Out, back in and out again within half a second: one second's damage at a time, not two.
            Run("set Storm Transform position 3000,-150,3000", "frames 2", "set Storm Transform position 0,-150,0", "frames 2",
                "set Storm Transform position 3000,-150,3000", "wait 3.2");
            // Of the 3.2 s spent mostly outside, exactly 3 health is lost, and the smog shows.
            Assert.Equal(97f, Me.playerHealth);
            Assert.True(Find("Smog").activeSelf);
            // Back inside, after 35 s the timer background is red and the smog is gone. After 45 s
            // more the storm has shrunk to scale 900 and the background is white again.
            Run("set Storm Transform position 0,-150,0", "wait 35");
            Assert.Equal(Color.red, background.color);
            Assert.False(Find("Smog").activeSelf);

            Run("wait 45");
            Assert.Equal(900f, Find("Storm").transform.localScale.x, 1);
            Assert.Equal(Color.white, background.color);
            // The master ran the first stage once: the next target is 450, not 225.
            Assert.Single(Lines, l => l == "900");
            Assert.DoesNotContain("450", Lines);
            // After the first stage, a 3 s stay outside must cost either 6 or 8 health, the two
            // totals the test accepts for that window.
            float health = Me.playerHealth;
            Run("set Storm Transform position 3000,-150,3000", "wait 3");
            Assert.Contains(health - Me.playerHealth, new[] { 6f, 8f });
            Run("wait 40");                    // the second shrink reaches the others too
            // Two StartCircleShrinkToPoints RPCs in the output show that both the first and the
            // second shrink were sent.
            Assert.Equal(2, Count("RPC StartCircleShrinkToPoints"));
        }

        /// <summary>
        /// Two shrink RPCs delivered together must run one after the other. After 46 s only the 900
        /// target has been printed, and 30 s later 450 follows but 225 does not.
        /// </summary>
        [Fact]
        public void ShrinksThatArriveTogetherRunOneAfterAnother()
        {
            StartMatchWithBob();
            int view = Find("Storm Circle").GetComponent<PhotonView>().ViewID;
            // As buffered shrinks reach a client that joins late: each one takes its stage in turn.
            Run($"rpc {view} StartCircleShrinkToPoints 0,0", $"rpc {view} StartCircleShrinkToPoints 0,0", "wait 46");
            Assert.Contains("900", Lines);
            Assert.DoesNotContain("450", Lines);
            Run("wait 30");
            Assert.Contains("450", Lines);
            Assert.DoesNotContain("225", Lines);
        }

        /// <summary>
        /// With Bob's READY set to false, three frames after Start there is still no SetStormTime
        /// RPC, and 0.3 s later there is exactly one.
        /// </summary>
        [Fact]
        public void TheStormCountdownWaitsForAPlayerNotYetReady()
        {
            Lobby();
            Run("join Bob");
            RemoteClients.Find("Bob").SetCustomProperties(new Hashtable { { "READY", false } });
            // CircleScript waits 0.2 s for another player whose READY is false before the first countdown.
            Run("click Start", "frames 3");
            Assert.Equal(0, Count("RPC SetStormTime"));
            Run("wait 0.3");
            Assert.Equal(1, Count("RPC SetStormTime"));
        }

        /// <summary>
        /// In a three-player match, this client is hit in build mode by a 100-damage shot that
        /// starts at its own position.
        /// </summary>
        [Fact]
        public void ADefeatedPlayerDropsItsItemsWatchesTheOneWhoBeatItAndAllReturnToTheLauncher()
        {
            Lobby();
            Match("Normal Burst Wand", 0, 0, "Bob", "Carl");
            Run("press E", "frames 2");
            GameObject wand = Me.activeItem;
            Run("press Alpha2", "frames 1", "press Q", "frames 1");   // defeated in build mode, the wand in another slot
            Vector3 at = Me.transform.position;
            Run(Invariant($"rpc 3001 FireProjectile 3001 3 0,0,1 {at.x},{at.y},{at.z} 0,0,1 1,1,1 0,0,0 100 1001"), "frames 3");
            // Two of the three players remain. The held wand loses its parent, and one DropItem
            // RPC is sent.
            Assert.Equal("2", Text("Players Remaining"));
            Assert.Null(wand.transform.parent);
            Assert.Equal(1, Count("RPC DropItem "));

            // After 3.1 s the spectator canvas is shown and Carl is the one watched, with the
            // camera pivot one unit above his avatar. This client no longer has a player.
            Run("wait 3.1");
            Assert.True(Find("Spectator Canvas").activeSelf);
            GameObject carl = RemoteClients.Avatar("Carl");
            Assert.True(carl.GetComponent<PlayerBase>().IsSpectating());
            Assert.Equal(carl.transform.position + Vector3.up, GameObject.FindGameObjectWithTag("Camera Pivot").transform.position);
            Assert.Null(Me);

            // Defeating Bob leaves Carl as the winner, so this client shows the losing result.
            // Thirty seconds and five frames later it is back in the Launcher and disconnected,
            // with no exception logged.
            Run("defeat Bob", "wait 3.1");
            Assert.Equal("Better luck next time!", Text("Result"));
            Run("wait 30", "frames 5");
            Assert.Equal("Launcher", SceneManager.GetActiveScene().name);
            Assert.False(PhotonNetwork.IsConnected);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// With no pin the drop point is random. Defeating Bob leaves two players, and once Carl is
        /// defeated too, this client sees the game over canvas with the first-place message.
        /// </summary>
        [Fact]
        public void TheLastPlayerLeftSeesTheWin()
        {
            Lobby();
            Match(null, 0, 0, "Bob", "Carl");
            Run("defeat Bob", "frames 2");
            Assert.Equal("2", Text("Players Remaining"));
            Run("defeat Carl", "wait 3.1");
            Assert.True(Find("Game Over Canvas").activeSelf);
            Assert.Equal("#1\nCongratulations!", Text("Result"));
        }

        /// <summary>
        /// In the lobby, sprinting right for 2.5 s leaves the area, and the player is put back at x
        /// = z = 0 at a height between 191 and 201. On the island, landing 640 right of the ground
        /// and moving right for 4 s sets remaining to false and drops the count to 1.
        /// </summary>
        [Fact]
        public void OutOfBoundsPutsBackAboveTheLobbyAndDefeatsOnTheIsland()
        {
            Lobby();
            Run("wait 2", "hold LeftShift", "axis Horizontal 1", "wait 2.5", "axis Horizontal 0", "wait 3");
            Vector3 at = Me.transform.position;
            Assert.Equal((0f, 0f), (at.x, at.z));
            Assert.InRange(at.y, 191f, 201f);

            Match("Island Ground", 640, 0, "Bob");
            Assert.True((bool)PhotonNetwork.LocalPlayer.CustomProperties["remaining"]);
            Run("axis Horizontal 1", "wait 4");
            Assert.False((bool)PhotonNetwork.LocalPlayer.CustomProperties["remaining"]);
            Assert.Equal("1", Text("Players Remaining"));
        }

        /// <summary>
        /// Checks that the player's looks are drawn from the generator's lists and that the loading
        /// image copies the sprite renderer's frame. In the match, the disco light, the grass wave,
        /// the builder wand's emission and flying projectiles all change over ten frames.
        /// </summary>
        [Fact]
        public void LooksComeFromTheGeneratorsListsAndKeepMoving()
        {
            Lobby();
            Run("join Bob", "frames 2");
            Generator lists = Find("Game Generator").GetComponent<GameGenerator>().generator;
            // One hat: the owner's own SetPlayerPlayerTextures does not run here a second time.
            Transform hair = Assert.Single(Me.GetComponent<PlayerRandomizer>().playerHead.Cast<Transform>());
            Assert.Contains(lists.hairStyles, h => hair.name == h.name + "(Clone)");
            Assert.Contains(hair.GetComponent<MeshRenderer>().sharedMaterial, lists.hairColors);
            Assert.Contains(Me.GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture, lists.playerTextures);
            Assert.Equal(1, Count("RPC SetPlayerPlayerTextures"));

            Run("click Start", "frames 3");
            SpriteRenderer frames = Find("Loading Image").GetComponent<SpriteRenderer>();
            // A sprite set on the renderer must appear on the UI image after one frame.
            frames.sprite = new Sprite { name = "Loading Frame 2" };
            Run("frames 1");
            Assert.Same(frames.sprite, Find("Loading Image").GetComponent<Image>().sprite);

            Run("wait 26", "press Q", "frames 2");
            Light light = Find("Disco Light 1").GetComponent<Light>();
            Material grass = Find("Grass").GetComponent<MeshRenderer>().material;
            Material wandColour = Me.builderWand.GetComponent<MeshRenderer>().material;
            (Color, float, Vector4, Color) before = (light.color, light.transform.localEulerAngles.x, grass.GetVector("_WaveAndDistance"), wandColour.GetColor("_EmissionColor"));
            // Two remote projectiles are fired, 501 with type 3 (the orb) and 502 with type 2 (the
            // beam), so their rotations can be compared ten frames later.
            Run("rpc 2001 FireProjectile 2001 3 0,0,1 10,5,0 0,0,1 1,1,1 0,0,0 1 501",
                "rpc 2001 FireProjectile 2001 2 0,0,1 10,8,0 0,0,1 1,1,1 0,0,0 1 502", "frames 1");
            Transform orb = Projectile.GetProjectile(501).transform, beam = Projectile.GetProjectile(502).transform;
            (Quaternion, Quaternion) turned = (orb.rotation, beam.rotation);
            Run("frames 10");
            Assert.NotEqual(before.Item1, light.color);
            Assert.NotEqual(before.Item2, light.transform.localEulerAngles.x);
            Assert.True(grass.GetVector("_WaveAndDistance").x > before.Item3.x);
            Assert.NotEqual(before.Item4, wandColour.GetColor("_EmissionColor"));
            Assert.NotEqual(turned.Item1, orb.rotation);
            // The beam must turn by 30 degrees over those ten frames, while the orb only has to
            // turn at all.
            Assert.Equal(30f, Quaternion.Angle(turned.Item2, beam.rotation), 1);
        }

        /// <summary>
        /// Message counts are printed only after enableDebug is set. Two Q presses then add up to 2
        /// across the per-second lines, and message names appear only after enableDebugName is set.
        /// </summary>
        [Fact]
        public void PhotonDebuggerLogsEachSecondsMessageCountAndTheirNames()
        {
            StartMatchWithBob();
            const string counted = "Error: Messages sent this second: ";
            Run("wait 1.1");
            Assert.Equal(0, Count(counted));
            Run("set \"Game Manager\" PhotonDebugger enableDebug true", "wait 1.1");
            int from = Lines.Count;
            Run("press Q", "frames 2", "press Q", "wait 2.1");
            // All count lines after the mark are summed because the two messages may fall into
            // different seconds.
            Assert.Equal(2, Lines.Skip(from).Where(l => l.StartsWith(counted)).Sum(l => int.Parse(l.Substring(counted.Length))));
            Assert.Equal(0, Count("Error: switch"));
            Run("set \"Game Manager\" PhotonDebugger enableDebugName true", "press Q", "frames 2");
            Assert.Equal(1, Count("Error: switch"));
        }
    }
}
