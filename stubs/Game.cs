// Stand-in for the game: the types and members that src/ExpGrabFix.cs uses, doing no more than
// those calls need. Each hooked method runs through its chain in On (stubs/On.cs).
using System.Collections.Generic;
using Menu.Remix.MixedUI;

/// <summary>
/// Game types that only carry the fields the mod reads; each hooked method rebuilds its On handler
/// chain on every call and ends in a minimal body, and MachineConnector keeps one options object
/// per mod id, replacing any earlier one.
/// </summary>
public class PhysicalObject { }

public class Creature : PhysicalObject
{
    public Grasp[] grasps = new Grasp[2];

    public class Grasp
    {
        public PhysicalObject grabbed;

        public Grasp(PhysicalObject grabbed) => this.grabbed = grabbed;
    }

    public void ReleaseGrasp(int grasp) => grasps[grasp] = null;
}

public class Scavenger : Creature { }

public class TubeWorm : Creature { }

public class Player : Creature
{
    public SlugcatStats.Name SlugCatClass;
    public bool pyroJumpped;
    public float pyroParryCooldown;

    public void Update(bool eu) => On.Player.ChainUpdate((self, e) => { })(this, eu);

    public void SlugcatGrab(PhysicalObject obj, int graspUsed) =>
        On.Player.ChainSlugcatGrab((self, o, g) => self.grasps[g] = new Grasp(o))(this, obj, graspUsed);
}

public class SlugcatStats
{
    public class Name
    {
        public readonly string value;

        public Name(string value) => this.value = value;

        public override string ToString() => value;
    }
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Artificer = new SlugcatStats.Name("Artificer");
        }
    }
}

namespace Expedition
{
    public static class ExpeditionGame
    {
        public static bool explosivejump;
    }
}

public class RainWorld
{
    public void OnModsInit() => On.RainWorld.ChainOnModsInit(self => { })(this);
}

public class RainWorldGame
{
    public void ShutDownProcess() => On.RainWorldGame.ChainShutDownProcess(self => { })(this);
}

public class GameSession
{
    public GameSession(RainWorldGame game) => On.GameSession.Chainctor((self, g) => { })(this, game);
}

/// <summary>Keeps each mod's options object under its mod id, for the menu to find and open.</summary>
public static class MachineConnector
{
    static readonly Dictionary<string, OptionInterface> registered = new Dictionary<string, OptionInterface>();

    public static void SetRegisteredOI(string modID, OptionInterface oi) => registered[modID] = oi;

    public static OptionInterface GetRegisteredOI(string modID) => registered[modID];
}
