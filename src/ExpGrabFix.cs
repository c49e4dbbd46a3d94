/*
 * Keeps the Artificer, or any slugcat when Expedition's explosive jump is on, from carrying a
 * creature it has only just grabbed when it explosion-jumps or its parry cooldown has just been
 * set. A Player.Update hook counts, per player, the ticks a creature has been held and releases it
 * inside that window, while a SlugcatGrab hook refuses new creature grabs in the same window. Both
 * hooks are installed once from the RainWorld.OnModsInit hook and read their settings from the
 * MenuTab Remix options, which can exempt scavengers, tube worms and other slugcats. The
 * per-player counters are wiped on game shutdown and at each new GameSession.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BepInEx;
using Menu.Remix.MixedUI;
using Menu.Remix.MixedUI.ValueTypes;

namespace ExpGrabFix
{
    [BepInPlugin("sollara.expgrabfix", "Explosion Grab Fix", "1.0.1")]
    public class ExpGrabFix : BaseUnityPlugin
    {
        // opt menu
        MenuTab options;
        /// <summary>
        /// Set once the hooks are added, so a repeated OnModsInit call does not stack a second copy
        /// of each hook.
        /// </summary>
        private bool IsInit;


        // in-game param
        // ticks each player has held a creature, so co-op partners keep their own count
        private readonly Dictionary<Player, int> timeHoldingCreatureByPlayer = new Dictionary<Player, int>();
        /// <summary>
        /// Highest pyroParryCooldown seen so far, starting at 21. A cooldown above this peak minus
        /// the delay counts as just started: with delay 5 and peak 21, values 17 to 21 qualify.
        /// </summary>
        private float maxParryCD = 21;
        private string logPrefix = "[Explosion Grab Fix] ";


        public ExpGrabFix() //constructor
        {
            // Created in the constructor so the config entries exist before OnModsInit registers
            // the menu.
            options = new MenuTab(this);
        }

        
        void OnEnable() 
        {
            On.RainWorld.OnModsInit += RainWorldOnOnModsInit;
        }

        //initialization; first run after Rain World boots
        private void RainWorldOnOnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig.Invoke(self);
            try
            {
                // Registered under the same id as the plugin attribute.
                MachineConnector.SetRegisteredOI("sollara.expgrabfix", options);
            }

            catch (Exception e)
            {
                if (options == null)
                {
                    base.Logger.LogError("Options Menu is Null!");
                }
                base.Logger.LogError(e);
            }
            try
            {
                // Everything below adds hooks, so it must run only once.
                if (IsInit) return;

                // remove dropped creatures
                On.Player.Update += (orig, self, eu) =>
                {
                    // Other slugcats skip the logic entirely and go straight to the original
                    // update with their counter untouched.
                    if (options.enabled_c.Value && (self.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer || Expedition.ExpeditionGame.explosivejump))
                    {
                        // The peak can only rise, so a larger real cooldown raises the threshold
                        // used below and in the grab hook.
                        maxParryCD = Math.Max(maxParryCD, self.pyroParryCooldown);
                        // A player with no entry yet reads as 0 ticks.
                        timeHoldingCreatureByPlayer.TryGetValue(self, out int timeHoldingCreature);
                        bool isHoldingCreature = false;
                        int holdsThisOne = -1;
                        // Only the lowest-index hand holding a Creature is tracked; a creature in
                        // a later hand is ignored.
                        for (int i = 0; i < self.grasps.Length; i++)
                        {
                            if (self.grasps[i] != null && self.grasps[i].grabbed is Creature)
                            {
                                isHoldingCreature = true;
                                holdsThisOne = i;
                                break;
                            }
                        }

                        if (isHoldingCreature)
                        {
                            // The count stops at twice the delay, e.g. 10 for delay 5. That is
                            // still at least the delay, so a long hold never counts as fresh and
                            // the number stays bounded.
                            if (timeHoldingCreature < 2 * options.timeDelay_c.Value)
                                timeHoldingCreature++;
                        }
                        else
                        {
                            // Emptying every creature grasp restarts the count, so the next grab
                            // is treated as new again.
                            timeHoldingCreature = 0;
                        }

                        // Drops only when a pyro action is under way and the creature has been
                        // held fewer ticks than the delay. With delay 5, a creature grabbed 3
                        // ticks before the jump is released; one held 6 ticks stays.
                        if ((self.pyroJumpped || self.pyroParryCooldown > maxParryCD - options.timeDelay_c.Value)
                            && timeHoldingCreature < options.timeDelay_c.Value
                            && holdsThisOne > -1)
                        {
                            if (creatureTest(self.grasps[holdsThisOne].grabbed))
                            {
                                UnityEngine.Debug.Log($"{logPrefix}Dropped {self.grasps[holdsThisOne].grabbed} in hand slot {holdsThisOne} at ticks held = {timeHoldingCreature} (< {options.timeDelay_c.Value})");
                                self.ReleaseGrasp(holdsThisOne);
                            }
                            else
                            {
                                UnityEngine.Debug.Log($"{logPrefix}Attempted to Drop {self.grasps[holdsThisOne].grabbed} at ticks held = {timeHoldingCreature} (< {options.timeDelay_c.Value}), but they are protected by Remix Setting :3");
                                // Pushing the count up to the delay makes the check above fail on
                                // later ticks, so a protected creature is not retested and logged
                                // every frame.
                                timeHoldingCreature = options.timeDelay_c.Value;
                            }
                        }
                        // The count is a local copy, so it must be written back to persist to the
                        // next tick.
                        timeHoldingCreatureByPlayer[self] = timeHoldingCreature;
                    }
                    // Runs after the drop logic, so the original update already sees the released
                    // grasp.
                    orig(self, eu);
                };

                // prevent grasping
                On.Player.SlugcatGrab += (orig, self, obj, graspUsed) =>
                {
                    // Reads the count that the Update hook keeps for this player.
                    timeHoldingCreatureByPlayer.TryGetValue(self, out int timeHoldingCreature);
                    // Same window as the drop check: an enabled pyro slugcat, an unprotected
                    // creature, an active jump or fresh cooldown, and a count below the delay.
                    if (options.enabled_c.Value && (self.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer || Expedition.ExpeditionGame.explosivejump)
                        && (obj is Creature && creatureTest(obj))
                            && (self.pyroJumpped || self.pyroParryCooldown > maxParryCD - options.timeDelay_c.Value)
                                && timeHoldingCreature < options.timeDelay_c.Value)
                    {
                        if (creatureTest(obj))
                        {
                            UnityEngine.Debug.Log($"{logPrefix}Blocked a grabbing attempt on {obj} at ticks held = {timeHoldingCreature} (< {options.timeDelay_c.Value})!");
                            // Returning without calling orig means the grab never takes place.
                            return;
                        }
                        else
                        {
                            UnityEngine.Debug.Log($"{logPrefix}Attempted to block grabbing of {obj} at ticks held = {timeHoldingCreature} (< {options.timeDelay_c.Value}), but they are protected by Remix Setting xwx");

                        }
                    }

                    orig(self, obj, graspUsed);
                };

                // clean up
                On.RainWorldGame.ShutDownProcess += RainWorldGameOnShutDownProcess;
                // A new session also clears the counters, so Player keys from an earlier game do
                // not linger.
                On.GameSession.ctor += GameSessionOnctor;

                IsInit = true;
            }
            catch (Exception ex)
            {
                base.Logger.LogError(ex);
                // After logging, the exception is rethrown and IsInit stays false.
                throw;
            }
        }

        /// <summary>
        /// Returns false when the object is a type the player chose to protect, meaning it is
        /// neither dropped nor blocked; all other objects return true.
        /// </summary>
        public bool creatureTest(PhysicalObject creature)
        {
            if (options.scavenger_c.Value && creature is Scavenger)
                return false;
            else if (options.tubeWorm_c.Value && creature is TubeWorm)
                return false;
            else if (options.otherScug_c.Value && creature is Player)
                return false;
            else
                return true;
                
        }

        private void RainWorldGameOnShutDownProcess(On.RainWorldGame.orig_ShutDownProcess orig, RainWorldGame self)
        {
            orig.Invoke(self);
            ClearMemory();
        }

        /// <summary>
        /// The original constructor runs first, then the counters are cleared.
        /// </summary>
        private void GameSessionOnctor(On.GameSession.orig_ctor orig, GameSession self, RainWorldGame game)
        {
            orig.Invoke(self, game);
            ClearMemory();
        }

        /// <summary>
        /// Called on game shutdown and on each new session; it resets every player's held-ticks
        /// counter, while the peak cooldown carries over between sessions.
        /// </summary>
        private void ClearMemory()
        {
            timeHoldingCreatureByPlayer.Clear();
        }

    } //end of plugin

    public class MenuTab : OptionInterface
    {
        /// <summary>
        /// The checkbox settings read live by the hooks; enabled defaults to true and the three
        /// exemptions to false.
        /// </summary>
        public readonly Configurable<bool> enabled_c, scavenger_c, tubeWorm_c, otherScug_c;
        public readonly Configurable<int> timeDelay_c;


        OpCheckBox enabled, scavenger, tubeWorm, otherScug, scugPup;
        OpSlider timeDelay;
        OpLabel cond1, cond2;
        UIelement[] UIarrayOptions;

        /// <summary>
        /// Binding happens here, when the plugin is constructed, so the values can be read before
        /// the menu is ever opened.
        /// </summary>
        public MenuTab(ExpGrabFix plugin)
        {
            enabled_c = this.config.Bind("enabled_c_and_a_really_long_id", true);
            scavenger_c = this.config.Bind("scavenger_c_and_a_really_long_id", false);
            tubeWorm_c = this.config.Bind("tubeWorm_c_and_a_really_long_id", false);
            otherScug_c = this.config.Bind("otherScug_c_and_a_really_long_id", false);
            // The delay in ticks, default 5; the slider limits it to 1 through 20.
            timeDelay_c = this.config.Bind("timeDelay_c_and_a_really_long_id", 5);
        }

        public override void Initialize()
        {
            // A single tab, so its name is not shown in the menu.
            OpTab opTab1 = new OpTab(this, "Silly Tab Name That youre not gonna see :3");
            //Array of all menu tabs
            Tabs = new OpTab[]
            {
                opTab1
            };

            enabled = new OpCheckBox(enabled_c, 110f, 525f);
            scavenger = new OpCheckBox(scavenger_c, 60f, 415f);
            tubeWorm = new OpCheckBox(tubeWorm_c, 60f, 385f);
            otherScug = new OpCheckBox(otherScug_c, 60f, 355f);
            

            timeDelay = new OpSlider(timeDelay_c, new UnityEngine.Vector2(30f, 319f), 50);
            timeDelay.min = 1;
            timeDelay.max = 20;
            
            // Built with the slider's current value; Update rewrites both labels so they follow
            // the slider as it moves.
            cond1 = new OpLabel(30f, 470f, "1. has been in your hand(paws?) for Less Than " + timeDelay.GetValueInt().ToString() + (timeDelay.GetValueInt() <= 1 ? " tick " : " ticks ") + "AND");
            cond2 = new OpLabel(30f, 290f, "The creature setting prob doesn't matter, cuz you should've held them for more than " + timeDelay.GetValueInt().ToString()  + (timeDelay.GetValueInt() <= 1 ? " tick " : " ticks ") + "already :3");
            

            // Elements are placed by absolute coordinates, with larger y values higher on the tab.
            UIarrayOptions = new UIelement[]
            {
                //Labels are UIelements too!
                new OpLabel(220f, 550f, "Mod Setting frfr", true),
                new OpLabel(30f, 530f, "Mod Enabled "),
                enabled,
                new OpLabel(30f, 500f, "Upon Explosive Jumping / Stunning, Automatically DROP (and Prevent Grabbing) Creatures that:"),
                cond1,
                new OpLabel(30f, 450f, "2. is NOT one of the following creatures:"),
                scavenger,
                new OpLabel(110f, 420f, "Scavenger"),
                tubeWorm,
                new OpLabel(110f, 390f, "Tube Worm"),
                otherScug,
                new OpLabel(110f, 360f, "Other Slugcat"),
                cond2,
                new OpLabel(110f, 325f, "Time Delay (Normally ~5 can surfice)"),
                timeDelay,
                new OpLabel(23f, 260f, "(Turn on the Dev Tool - Debug Output [O]+[K] to view more info when the above effect is triggered)"),
                new OpLabel(30f, 220f, "Time Delay may vary among different people / devices(?).\nPick one that you find comfortable (or your fav number :3)"),
                
                new OpLabel(new UnityEngine.Vector2(110f, 100f), new UnityEngine.Vector2(5f, 5f), "Bottom Text"),
                new OpLabel(new UnityEngine.Vector2(200f, 110f), new UnityEngine.Vector2(50f, 50f), ":3"),
            };
            //No need to specify the sizes, since none of the elements overlap the edges of the box.
            opTab1.AddItems(UIarrayOptions);

            


        }


        /// <summary>
        /// Refreshes the text that depends on the delay and the checkbox state while the menu is
        /// open.
        /// </summary>
        public override void Update()
        {
            // Picks "tick" for a value of 1 or less and "ticks" otherwise.
            cond1.text = "1. has been in your hand(paws?) for Less Than " + timeDelay.GetValueInt().ToString() + (timeDelay.GetValueInt() <= 1 ? " tick " : " ticks ") + "AND";
            cond2.text = "The creature setting prob doesn't matter, cuz you should've held them for more than " + timeDelay.GetValueInt().ToString() + (timeDelay.GetValueInt() <= 1 ? " tick " : " ticks ") + "already :3";

            // Reads the on-screen checkbox rather than the config, so unticking Mod Enabled greys
            // out the exemptions before the settings are saved.
            scavenger.greyedOut = !enabled.GetValueBool();
            tubeWorm.greyedOut = !enabled.GetValueBool();
            otherScug.greyedOut = !enabled.GetValueBool();
        }
    }

}
