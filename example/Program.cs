// Does the host's part, as the game and its mod loader do it, and runs the mod: every drop and
// refusal below comes from src/ExpGrabFix.cs through its hooks.
using System;
using System.Linq;
using System.Reflection;
using Menu.Remix.MixedUI;

// 1. The loader creates the plugin; the engine enables it.
var plugin = new ExpGrabFix.ExpGrabFix();
typeof(ExpGrabFix.ExpGrabFix).GetMethod("OnEnable", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(plugin, null);

// 2. The game starts and inits its mods.
new RainWorld().OnModsInit();

// 3. The options page that the mod registered.
var options = (ExpGrabFix.MenuTab)MachineConnector.GetRegisteredOI("sollara.expgrabfix");
options.Initialize();
options.Update();
Console.WriteLine("Options page:");
foreach (var label in options.Tabs[0].items.OfType<OpLabel>())
    Console.WriteLine("  " + label.text);

// 4. A session with one Artificer.
var game = new RainWorldGame();
new GameSession(game);
var artificer = new Player { SlugCatClass = MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer };
void Show(string step) =>
    Console.WriteLine($"{step}: hands hold [{string.Join(", ", artificer.grasps.Select(g => g?.grabbed.ToString() ?? "nothing"))}]");

var creature = new Creature();
artificer.SlugcatGrab(creature, 0);
Show("Grabs a creature");
artificer.pyroJumpped = true;
artificer.pyroParryCooldown = 21;
artificer.Update(false);
Show("Explodes, then updates");
artificer.SlugcatGrab(creature, 0);
Show("Grabs the creature again in the window");
artificer.SlugcatGrab(new PhysicalObject(), 1);
Show("Grabs a plain object");
options.scavenger_c.Value = true;
artificer.SlugcatGrab(new Scavenger(), 0);
artificer.Update(false);
Show("Scavenger box ticked, grabs a Scavenger, then updates");

// 5. The game shuts down.
game.ShutDownProcess();
