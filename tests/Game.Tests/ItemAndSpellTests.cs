// Jobs 4, 5, 6, 9, 15 and 21: wands picked up, switched and dropped; spells cast by type and sub type; hits taken
// and reported; potions stacked and drunk; the loot chest; the tutorial player's MagicPowers. With the rules they
// rest on: the drop RPCs act on a remote player's copy only, one potion picked up in a room stays one, a three-aura
// wand colours every aura.
using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ItemAndSpellTests : Play
    {
        /// <summary>
        /// Counts every live Projectile in the scene, not only this player's. An exact count
        /// therefore needs the earlier shots to be gone.
        /// </summary>
        static int Projectiles { get { return GameObject.FindGameObjectsWithTag("Projectile").Length; } }

        /// <summary>
        /// Counts the sent RPCs of that method. The tests compare a count taken before a step with
        /// one taken after it, not with zero.
        /// </summary>
        static int Sent(string method) { return PhotonNetwork.SentRpcs.Count(r => r.Method == method); }

        /// <summary>The potions lying by the six Mini potions beside the chest.</summary>
        static PotionScript[] Lying()
        {
            // Takes potions within two units of the six potions' spot that are not picked up. The
            // full stack that gives way to a picked-up potion is counted too.
            return UnityEngine.Object.FindObjectsOfType<PotionScript>().Where(p => !p.pickedUp && Vector3.Distance(p.transform.position, new Vector3(9.25f, 0.3f, 21.5f)) < 2).ToArray();
        }

        /// <summary>A match with Bob, the map pin put on the ground point `at` picks (the big map shows 650 units per
        /// 400 px around (960, 540)), and the drop there has landed.</summary>
        void DropAt(Func<Vector3> at)
        {
            Start();
            Run("click Join", "frames 5", "join Bob", "click Start", "wait 3");
            Vector3 p = at();
            // Ground to screen: a point at x 65, z -130 gives 960 + 65*400/650 = 1000 and 540 -
            // 130*400/650 = 460. Invariant formatting keeps a dot as the decimal sign in any
            // culture.
            Run(FormattableString.Invariant($"mouse {960 + p.x * 400 / 650} {540 + p.z * 400 / 650}"), "press Mouse0", "frames 1", "wait 26");
            // Only x and z are compared, since the landing height follows the ground.
            Assert.True(Vector2.Distance(new Vector2(p.x, p.z), new Vector2(Me.transform.position.x, Me.transform.position.z)) < 0.01f);
        }

        /// <summary>A shot of damage dmg from Bob's avatar arrives where this player stands.</summary>
        void BobShoots(float dmg)
        {
            Vector3 p = Me.transform.position;
            // View 2001 is Bob's avatar, because RemoteClients.Join gives actor 2 the ViewID
            // 2*1000+1. Vectors go as "x,y,z" text, which ReceiveRpc converts. This player's own
            // position is passed, so the shot arrives where it stands.
            Run(FormattableString.Invariant($"rpc 2001 FireProjectile 2001 3 0,0,1 {p.x},{p.y},{p.z} 0,0,1 1,1,1 0,0,0 {dmg} 7"), "frames 2");
        }

        [Fact]
        public void PickUpSwitchAndDropAWand()
        {
            DropAt(() => Find("Basic Scatter Wand").transform.position);
            GameObject wand = Find("Basic Scatter Wand");
            Run("frames 2", "show");
            Assert.Contains("Item Name: Basic Scatter Wand", Lines);
            Assert.Contains("Item Stats: Damage: 2\nSpeed: 20", Lines);

            // E takes the wand into slot 0, where it becomes the active item in the right hand.
            Run("press E", "frames 2");
            Assert.Equal(Me.rightHand, wand.transform.parent);
            Assert.Same(wand, Me.inventory[0]);
            Assert.Same(wand, Me.activeItem);
            Assert.Equal(1, Find("Slot 1").transform.childCount - 1);   // the display copy beside the amount text
            Assert.False(Find("Item Prompt").activeSelf);

            // Alpha2 selects the empty second slot, which hides the wand. One scroll step then
            // returns to slot 0 and shows the wand again.
            Run("press Alpha2", "frames 1");
            Assert.False(wand.activeSelf);
            Assert.Null(Me.activeItem);
            Run("axis \"Mouse ScrollWheel\" 1", "frames 1", "axis \"Mouse ScrollWheel\" 0", "frames 1");
            Assert.Equal(0, Me.activeItemNum);
            Assert.True(wand.activeSelf);

            // The 30 frames let the dropped wand leave the hand and let the slot display empty.
            Run("press F", "frames 30");
            Assert.Null(wand.transform.parent);
            Assert.True(Me.transform.position.y < 1.2f);   // not lifted onto the wand it dropped
            Assert.False(wand.GetComponent<WandScript>().pickedUp);
            Assert.Null(Me.inventory[0]);
            Assert.Equal(0, Find("Slot 1").transform.childCount - 1);
            Assert.True(Find("Item Prompt").activeSelf);
            // A second F with nothing held sends no further DropItem, so the count stays at the
            // first drop's 1.
            Run("press F", "frames 2");
            Assert.Equal(1, Sent("DropItem"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void CastEachWandTypeAndSubType()
        {
            DropAt(() => Find("Basic Scatter Wand").transform.position);
            Run("press E", "frames 2");
            Wand wand = Find("Basic Scatter Wand").GetComponent<WandScript>().wand;
            // Each pair is a type with the projectiles one cast of it makes. Mana falls by one per
            // projectile, so Scatter takes it from 100 to 85. The 2.5 s wait lets the mana refill
            // and the previous projectiles go.
            foreach ((string type, int shots) in new[] { ("Scatter", 15), ("Burst", 3), ("Beam", 1), ("Orb", 1) })
            {
                Run($"set \"Basic Scatter Wand\" WandScript wand.type {type}", "wait 2.5");
                Assert.Equal(100, Me.wandMana);
                Run("press Mouse0", "wait 0.4");
                Assert.Equal(shots, Projectiles);
                Assert.Equal(100 - shots, Me.wandMana, 3);
            }

            Run("set \"Basic Scatter Wand\" WandScript wand.subType Auto", "wait 2.5", "hold Mouse0", "wait 1");
            // The 2 subtracted are FireProjectile calls sent before this hold. At least four more
            // must come within the held second.
            Assert.True(Sent("FireProjectile") - 2 >= 4);
            Run("release Mouse0", "wait 0.5");
            // After the release the count must not change for a further second, so Auto firing
            // stops with the button.
            int orbs = Sent("FireProjectile");
            Run("wait 1");
            Assert.Equal(orbs, Sent("FireProjectile"));

            Run("set \"Basic Scatter Wand\" WandScript wand.subType Charged", "wait 2.5", "hold Mouse0", "wait 1");
            // While the button is held, damage climbs above baseDamage and nothing fires. The
            // release fires one orb larger than scale 1.2 and puts damage back to baseDamage.
            Assert.True(wand.damage > wand.baseDamage);
            Assert.Equal(0, Projectiles);
            Run("release Mouse0", "wait 0.2");
            Transform orb = GameObject.FindGameObjectWithTag("Projectile").transform;
            Assert.True(orb.localScale.x > 1.2f);
            Assert.Equal(wand.baseDamage, wand.damage);

            // An Auto Scatter wand spends 15 a volley until the mana is gone; then Fire1 does nothing until it refills.
            Run("set \"Basic Scatter Wand\" WandScript wand.subType Auto", "set \"Basic Scatter Wand\" WandScript wand.type Scatter",
                "wait 2.5", "hold Mouse0", "wait 2", "release Mouse0", "frames 1");
            // The mana ends at exactly 0. A press then sends no FireScatter, and ten seconds
            // refill all 100.
            Assert.Equal(0, Me.wandMana);
            int volleys = Sent("FireScatter");
            Run("press Mouse0", "wait 0.5");
            Assert.Equal(volleys, Sent("FireScatter"));
            Run("wait 10");
            Assert.Equal(100, Me.wandMana);
        }

        [Fact]
        public void TakeAndReportHits()
        {
            StartMatchWithBob();
            BobShoots(10);
            Run("show");
            // This is full health less the 10 passed as damage.
            Assert.Equal(90, Me.playerHealth);
            Assert.Contains("Health Text: 90 / 100", Lines);

            int me = Me.photonView.ViewID;
            Run($"rpc 2001 ProjectileHit 7 {me} 2001 true");   // Bob's shot at this player: no marker, no count
            Assert.False(Find("Hit Marker Cross").activeSelf);
            // Swapping the two view ids makes this player's hit on Bob. The cross then shows and
            // Defeated Count reaches 1, and half a second later the cross is hidden again.
            Run($"rpc 2001 ProjectileHit 8 2001 {me} true", "frames 1", "show");
            Assert.True(Find("Hit Marker Cross").activeSelf);
            Assert.Contains("Defeated Count: 1", Lines);
            Run("wait 0.5");
            Assert.False(Find("Hit Marker Cross").activeSelf);
        }

        [Fact]
        public void PotionsStackToTheirLimitAndHeal()
        {
            DropAt(() => new Vector3(9.25f, 0, 20));   // beside the six Mini potions
            Run("press E", "frames 2");                // takes all six in reach: five stack, the full stack gives way to the sixth
            PotionScript held = Me.activeItem.GetComponent<PotionScript>();
            PotionScript[] world = Lying();
            Assert.Equal(1, held.stackNumber);
            Assert.Equal(5, Assert.Single(world).stackNumber);
            // Args[4] of DropItemStack is the dropped stack's size; the remote drop further down
            // passes 3 there and gets stackNumber 3. Every DropItemStack sent here carries 5.
            Assert.Equal(new[] { 5 }, PhotonNetwork.SentRpcs.Where(r => r.Method == "DropItemStack").Select(r => (int)r.Args[4]).Distinct());

            Run("press E", "frames 2");                // 1 + 5: the held stack fills to 5, the rest stays in the world
            Assert.Equal(5, held.stackNumber);
            Assert.Equal(1, world[0].stackNumber);
            Assert.False(world[0].pickedUp);
            Assert.Equal("5", Find("Slot 1 Amount").GetComponent<UnityEngine.UI.Text>().text);

            BobShoots(25);
            Run("press Mouse0", "wait 1");
            // 100 - 25 = 75, and one potion makes it 85, so each potion heals 10. The four left
            // would make 125, but health stops at 100.
            Assert.Equal(85, Me.playerHealth);
            Assert.Equal(4, held.stackNumber);
            for (int i = 0; i < 4; i++) Run("press Mouse0", "wait 1");
            Assert.Equal(100, Me.playerHealth);
            // The empty stack's object is destroyed, which Unity's bool conversion of held reads
            // as false.
            Assert.False(held);
            Assert.Null(Me.inventory[0]);
        }

        [Fact]
        public void APotionDrunkRightAfterAMergeComesOffTheHeldStack()
        {
            DropAt(() => new Vector3(5.8f, 0, 21.5f));   // in reach of the first Mini potion only
            // Takes the first potion, walks right for four frames to reach the next, and takes
            // that one too, so the held stack becomes 2.
            Run("press E", "frames 2", "axis Horizontal 1", "frames 4", "axis Horizontal 0", "press E", "frames 2");
            Assert.Equal("2", Find("Slot 1 Amount").GetComponent<UnityEngine.UI.Text>().text);
            BobShoots(25);
            Run("press Mouse0", "wait 1");               // before the merged potion's object is gone
            Assert.Equal(85, Me.playerHealth);
            Assert.Equal("1", Find("Slot 1 Amount").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void OnePotionPickedUpInARoomStaysOne()
        {
            // Picks any Mini potion away from the six by the chest, so that only a single potion
            // is in reach.
            DropAt(() => UnityEngine.Object.FindObjectsOfType<PotionScript>().First(p => p.potion.size == PotionSize.Mini && !Lying().Contains(p)).transform.position);
            Run("press E", "frames 2");
            Assert.Equal(1, Me.activeItem.GetComponent<PotionScript>().stackNumber);
            // Exactly one PickUpOrAddPotion is sent, buffered so that clients joining the room
            // later receive it as well.
            Assert.Equal(RpcTarget.OthersBuffered, PhotonNetwork.SentRpcs.Single(r => r.Method == "PickUpOrAddPotion").Target);
        }

        [Fact]
        public void TheLootChestOpensOnceAndLetsAWandAndAPotionOut()
        {
            DropAt(() => Find("Loot Chest").transform.position);
            int items = UnityEngine.Object.FindObjectsOfType<ItemScript>().Length;
            Run("press E", "wait 1");
            // Loot is told apart from the scene's own items by the "(Clone)" suffix that
            // instantiated objects get.
            ItemScript[] loot = UnityEngine.Object.FindObjectsOfType<ItemScript>().Where(i => i.name.EndsWith("(Clone)")).ToArray();
            Assert.Equal(2, loot.Length);
            Assert.Single(loot.OfType<WandScript>());
            Assert.Single(loot.OfType<PotionScript>());
            Assert.All(loot, i => Assert.True(Vector3.Distance(i.transform.position, Find("Loot Chest").transform.position) > 3));

            Run("press E", "wait 1", "rpc 1 ChestOpened 0", "wait 1");   // again, and as told by another client
            // One ChestOpened and only two new items: neither the second press nor the remote RPC
            // opens the chest again.
            Assert.Equal(1, Sent("ChestOpened"));
            Assert.Equal(items + 2, UnityEngine.Object.FindObjectsOfType<ItemScript>().Length);
        }

        [Fact]
        public void DropRpcsActOnARemotePlayersCopyOnly()
        {
            StartMatchWithBob();
            PlayerBase bob = RemoteClients.Avatar("Bob").GetComponent<PlayerBase>();
            GameObject wand = Find("Basic Scatter Wand");
            int id = wand.GetComponent<PhotonView>().ViewID;
            // Sent on the wand's own view with Bob's actor number 2 and the wand's id, it puts the
            // wand in Bob's right hand.
            Run($"rpc {id} PickUpWand 2 {id}");
            Assert.Equal(bob.rightHand, wand.transform.parent);

            Run($"rpc {id} DropItem 1 {id} 0 0,0,0", $"rpc {id} DropItem 2 -1 0 0,0,0");   // names this client's player; no item
            Assert.Equal(bob.rightHand, wand.transform.parent);
            // Only the call that names actor 2 and this item takes the wand out of Bob's hand and
            // inventory.
            Run($"rpc {id} DropItem 2 {id} 0 0,0,0");
            Assert.Null(wand.transform.parent);
            Assert.DoesNotContain(wand, bob.inventory);

            PotionScript potion = Lying()[0];
            int pid = potion.photonView.ViewID;
            Run($"rpc {pid} PickUpOrAddPotion 2 {pid}");
            Assert.Equal(bob.transform, potion.transform.parent);
            // The last argument becomes the dropped stack's stackNumber.
            Run($"rpc {pid} DropItemStack 2 {pid} 0 0,0,0 3");
            Assert.Null(potion.transform.parent);
            Assert.Equal(3, potion.stackNumber);

            Run($"rpc {id} PickUpWand 2 {id}", $"rpc {pid} PickUpOrAddPotion 2 {pid}");   // Bob swaps the wand for the potion
            Assert.Null(wand.transform.parent);
            Assert.Equal(0, Sent("DropItem"));   // Bob's own client tells the others
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AThreeAuraWandColoursEachAura()
        {
            Start();
            Run("set \"Extraordinary Orb Wand\" WandScript wand.aura2Color 0,1,0");
            Transform wand = ((GameObject)Host.Commands.FindObject("Extraordinary Orb Wand")).transform;
            Color[] colours = Enumerable.Range(0, 3).Select(i => wand.GetChild(i).GetComponent<ParticleSystem>().main.startColor.color).ToArray();
            // Only aura 2 was set, to green, and the other two children keep cyan and yellow, so
            // each child particle system holds its own colour.
            Assert.Equal(new[] { Color.cyan, Color.green, Color.yellow }, colours);
        }

        [Fact]
        public void MagicPowersCastByTheWandAndDrainWhileHeld()
        {
            Start("Tutorial Island");
            Run("wait 2");
            Wand wand = ((GameObject)Host.Commands.FindObject("Basic Scatter Wand")).GetComponent<WandScript>().wand;   // the test player's own
            // The tutorial player starts with its own Basic Scatter Wand, so one press fires its
            // 15 projectiles without a pick-up.
            Run("press Mouse0", "frames 2");
            Assert.Equal(15, Projectiles);

            Run("set \"Basic Scatter Wand\" WandScript wand.type Beam", "set \"Basic Scatter Wand\" WandScript wand.subType Auto",
                "wait 2.5", "hold Mouse0", "wait 1");
            Assert.Equal(4, Projectiles);
            Run("release Mouse0", "wait 2.5", "set \"Basic Scatter Wand\" WandScript wand.type Orb",
                "set \"Basic Scatter Wand\" WandScript wand.subType Charged", "hold Mouse0", "wait 1");
            // A held second of Charged adds at least 5 damage. The release must then fire an orb.
            Assert.True(wand.damage >= wand.baseDamage + 5);
            Run("release Mouse0", "frames 30");
            Assert.NotNull(Find("Orb(Clone)"));   // a Charged wand fires its own type, not the Beam cast before it

            Material rock = Find("Tutorial Rock").GetComponent<MeshRenderer>().material;
            Run("hold Mouse1", "wait 0.5");
            // Holding the right button raises the rock's _Grayscale past 0.5 within half a second.
            // After 1.5 s it is 1, to three places.
            Assert.True(rock.GetFloat("_Grayscale") > 0.5f);
            Run("wait 1", "release Mouse1");
            Assert.Equal(1, rock.GetFloat("_Grayscale"), 3);
        }
    }
}
