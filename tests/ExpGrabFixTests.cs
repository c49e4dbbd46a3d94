/*
 * Tests the mod's drop and refusal rules by going through the host's own entry points. The plugin
 * is enabled by reflection and the game's mod init is run, and the tests then drive a Player's
 * SlugcatGrab and Update so the mod's hooks decide what stays in each grasp. The options page is
 * one shared static instance, so every test that uses Artificer() first puts back the settings the
 * others change. Expedition.ExpeditionGame.explosivejump is global too.
 */
using System.Linq;
using System.Reflection;
using Menu.Remix.MixedUI;
using MoreSlugcats;
using Xunit;

namespace ExpGrabFix.Tests
{
    // The plugin is loaded once, as the host does it; the hooks that it adds stay, so the tests share
    // it and, being in one class, run one after another.
    public class ExpGrabFixTests
    {
        /// <summary>
        /// The static initializer runs Load once, before any test reads options, so the hooks are
        /// added only once for the whole class.
        /// </summary>
        static readonly MenuTab options = Load();

        static MenuTab Load()
        {
            var plugin = new ExpGrabFix();
            // OnEnable is non-public, so it is reached by reflection; enabling comes before mod
            // init, in the host's order. The cast below throws if the registered interface is not
            // a MenuTab.
            typeof(ExpGrabFix).GetMethod("OnEnable", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(plugin, null);
            new RainWorld().OnModsInit();
            return (MenuTab)MachineConnector.GetRegisteredOI("sollara.expgrabfix");
        }

        // Default settings, and an Artificer whose update with empty hands resets the held-ticks count.
        static Player Artificer()
        {
            // Sets the master switch on, all three exemptions off and the delay to 5, undoing
            // whatever an earlier test left.
            options.enabled_c.Value = true;
            options.scavenger_c.Value = options.tubeWorm_c.Value = options.otherScug_c.Value = false;
            options.timeDelay_c.Value = 5;
            Expedition.ExpeditionGame.explosivejump = false;
            var player = new Player { SlugCatClass = MoreSlugcatsEnums.SlugcatStatsName.Artificer };
            player.Update(false);
            return player;
        }

        static void Hold(Player player, Creature creature, int ticks)
        {
            // The grab always uses grasp 0; with ticks 0 only the grab happens, so the hold count
            // stays at its start.
            player.SlugcatGrab(creature, 0);
            for (int i = 0; i < ticks; i++)
                player.Update(false);
        }

        [Fact]
        public void ModInitRegistersOptionsAndAddsNoHookTwice()
        {
            // A second mod init must keep the same registered options page rather than register a
            // new one.
            new RainWorld().OnModsInit();
            Assert.Same(options, MachineConnector.GetRegisteredOI("sollara.expgrabfix"));

            // Twice-added hooks would count two ticks per update, so the third would fall past the delay.
            var player = Artificer();
            Hold(player, new Creature(), 2);
            player.pyroJumpped = true;
            player.Update(false);
            // Delay 5: two held updates plus the explosion's update give 3 counted ticks, under 5,
            // so the creature drops.
            Assert.Null(player.grasps[0]);
        }

        [Fact]
        public void JustExplodedArtificerDropsCreatureHeldUnderTheDelay()
        {
            var player = Artificer();
            Hold(player, new Creature(), 0);
            player.pyroJumpped = true;
            player.Update(false);
            Assert.Null(player.grasps[0]);

            // The parry cooldown counts as just exploded while above its peak (21) less the delay.
            player = Artificer();
            Hold(player, new Creature(), 0);
            // 21 less the delay of 5 is 16: cooldown 17 is above it and drops, while 16 is not
            // above it and keeps the creature.
            player.pyroParryCooldown = 17;
            player.Update(false);
            Assert.Null(player.grasps[0]);

            player = Artificer();
            var prey = new Creature();
            Hold(player, prey, 0);
            player.pyroParryCooldown = 16;
            player.Update(false);
            Assert.Same(prey, player.grasps[0]?.grabbed);

            player = Artificer();
            // Four held updates before the explosion are enough that the hold no longer counts as
            // less than 5 ticks.
            Hold(player, prey, 4);
            player.pyroJumpped = true;
            player.Update(false);
            Assert.Same(prey, player.grasps[0]?.grabbed);

            // In co-op each player counts its own hold: an empty-handed partner's updates don't reset it.
            player = Artificer();
            var partner = Artificer();
            player.SlugcatGrab(prey, 0);
            for (int i = 0; i < 5; i++)
            {
                player.Update(false);
                partner.Update(false);
            }
            player.pyroJumpped = true;
            player.Update(false);
            Assert.Same(prey, player.grasps[0]?.grabbed);
        }

        [Fact]
        public void JustExplodedArtificerIsRefusedCreaturesButGrabsOtherObjects()
        {
            var player = Artificer();
            player.pyroJumpped = true;
            // Being just exploded before grabbing refuses the creature outright rather than
            // dropping it later.
            player.SlugcatGrab(new Creature(), 0);
            Assert.Null(player.grasps[0]);

            var rock = new PhysicalObject();
            // A PhysicalObject that is not a Creature is grabbed even while just exploded.
            player.SlugcatGrab(rock, 1);
            Assert.Same(rock, player.grasps[1]?.grabbed);
        }

        [Fact]
        public void TickedExemptionsAreNeitherDroppedNorRefused()
        {
            // Each exemption box is paired with its creature type; a plain Player is the
            // other-slugcat case.
            foreach (var (box, creature) in new (Configurable<bool>, Creature)[]
                { (options.scavenger_c, new Scavenger()), (options.tubeWorm_c, new TubeWorm()), (options.otherScug_c, new Player()) })
            {
                var player = Artificer();
                box.Value = true;
                // Setting pyroJumpped before Hold makes both the grab and the update happen just
                // after an explosion.
                player.pyroJumpped = true;
                Hold(player, creature, 1);
                Assert.Same(creature, player.grasps[0]?.grabbed);

                // The exemption marks the hold as long enough, so a later explosion keeps it too.
                box.Value = false;
                player.Update(false);
                Assert.Same(creature, player.grasps[0]?.grabbed);
            }

            var scavengerOnly = Artificer();
            options.scavenger_c.Value = true;
            scavengerOnly.pyroJumpped = true;
            // Exemptions cover only their own type: the Scavenger box does not let a TubeWorm
            // through.
            scavengerOnly.SlugcatGrab(new TubeWorm(), 0);
            Assert.Null(scavengerOnly.grasps[0]);
        }

        [Fact]
        public void OtherSlugcatsNeedExplosiveJumpAndNothingHappensWhileDisabled()
        {
            // Called only to reset the shared options and the Expedition flag; the Artificer it
            // returns is not used.
            Artificer();
            var survivor = new Player { SlugCatClass = new SlugcatStats.Name("White"), pyroJumpped = true };
            Hold(survivor, new Creature(), 1);
            Assert.NotNull(survivor.grasps[0]);

            // Once explosivejump is set, the same survivor drops its held creature on the next
            // update and is refused new ones.
            Expedition.ExpeditionGame.explosivejump = true;
            survivor.Update(false);
            Assert.Null(survivor.grasps[0]);
            survivor.SlugcatGrab(new Creature(), 0);
            Assert.Null(survivor.grasps[0]);

            var player = Artificer();
            options.enabled_c.Value = false;
            player.pyroJumpped = true;
            Hold(player, new Creature(), 1);
            Assert.NotNull(player.grasps[0]);
        }

        [Fact]
        public void OptionsPageShowsTheLiveDelayAndGreysExemptionsWhileDisabled()
        {
            options.Initialize();
            var items = Assert.Single(options.Tabs).items;
            Assert.Equal(19, items.Count);
            var slider = items.OfType<OpSlider>().Single();
            var boxes = items.OfType<OpCheckBox>().ToArray();
            var labels = items.OfType<OpLabel>().ToArray();

            // The slider and first box are set on the elements without saving, so Update must read
            // the elements' live values.
            foreach (var (delay, ticks, enabled) in new[] { (1, "1 tick", false), (5, "5 ticks", true) })
            {
                slider.value = delay;
                boxes[0].value = enabled;
                options.Update();
                Assert.Contains($"Less Than {ticks} AND", labels[3].text);
                Assert.Contains($"more than {ticks} already", labels[8].text);
                // Every exemption box is greyed out exactly when the master box is unticked.
                Assert.All(boxes.Skip(1), box => Assert.Equal(!enabled, box.greyedOut));
            }
        }

        [Fact]
        public void NewSessionOrShutdownClearsTheHeldTicks()
        {
            var game = new RainWorldGame();
            foreach (var clear in new System.Action[] { () => new GameSession(game), game.ShutDownProcess })
            {
                var player = Artificer();
                // Six held updates pass the delay of 5; after the clear the count starts over, so
                // the grab in grasp 1 while just exploded is refused.
                Hold(player, new Creature(), 6);
                clear();
                player.pyroJumpped = true;
                player.SlugcatGrab(new Creature(), 1);
                Assert.Null(player.grasps[1]);
            }
        }
    }
}
