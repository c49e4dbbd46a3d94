// Stand-in for the game's generated method hooks (namespace On). A handler added to an event runs
// when the game calls the method; the orig that it gets runs the handler added before it, or at the
// end the method's own body.
using System;

namespace On
{
    internal static class HookChain
    {
        // Wraps the method's body in each handler, in the order they were added; the last is called first.
        internal static TOrig Build<THook, TOrig>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> wrap) where THook : Delegate
        {
            foreach (THook hook in hooks?.GetInvocationList() ?? Array.Empty<Delegate>())
                body = wrap(hook, body);
            return body;
        }
    }

    public static class Player
    {
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update;

        public delegate void orig_SlugcatGrab(global::Player self, PhysicalObject obj, int graspUsed);
        public delegate void hook_SlugcatGrab(orig_SlugcatGrab orig, global::Player self, PhysicalObject obj, int graspUsed);
        public static event hook_SlugcatGrab SlugcatGrab;

        internal static orig_Update ChainUpdate(orig_Update body) =>
            HookChain.Build(Update, body, (hook, next) => (self, eu) => hook(next, self, eu));

        internal static orig_SlugcatGrab ChainSlugcatGrab(orig_SlugcatGrab body) =>
            HookChain.Build(SlugcatGrab, body, (hook, next) => (self, obj, graspUsed) => hook(next, self, obj, graspUsed));
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;

        internal static orig_OnModsInit ChainOnModsInit(orig_OnModsInit body) =>
            HookChain.Build(OnModsInit, body, (hook, next) => self => hook(next, self));
    }

    public static class RainWorldGame
    {
        public delegate void orig_ShutDownProcess(global::RainWorldGame self);
        public delegate void hook_ShutDownProcess(orig_ShutDownProcess orig, global::RainWorldGame self);
        public static event hook_ShutDownProcess ShutDownProcess;

        internal static orig_ShutDownProcess ChainShutDownProcess(orig_ShutDownProcess body) =>
            HookChain.Build(ShutDownProcess, body, (hook, next) => self => hook(next, self));
    }

    public static class GameSession
    {
        public delegate void orig_ctor(global::GameSession self, global::RainWorldGame game);
        public delegate void hook_ctor(orig_ctor orig, global::GameSession self, global::RainWorldGame game);
        public static event hook_ctor ctor;

        internal static orig_ctor Chainctor(orig_ctor body) =>
            HookChain.Build(ctor, body, (hook, next) => (self, game) => hook(next, self, game));
    }
}
