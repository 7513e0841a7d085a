// Stand-in for the generated On.* hook events. The stand-in game's hooked methods run through
// HookChain: every hook added runs, and its orig goes on to the next hook and at last to the
// game's own body.
using System;

namespace On
{
    static class HookChain
    {
        internal static O Chain<H, O>(H hooks, O body, Func<H, O, O> bind) where H : Delegate
        {
            Delegate[] list = hooks?.GetInvocationList() ?? [];
            // Wrapping from the last hook back leaves the first hook added outermost, so hooks run
            // in the order they were added; MonoMod runs the most recently added hook first.
            for (int i = list.Length - 1; i >= 0; i--) body = bind((H)list[i], body);
            return body;
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        internal static void RunOnModsInit(global::RainWorld self, orig_OnModsInit body) => HookChain.Chain(OnModsInit, body, (h, o) => s => h(o, s))(self);

        public delegate void orig_PostModsInit(global::RainWorld self);
        public delegate void hook_PostModsInit(orig_PostModsInit orig, global::RainWorld self);
        public static event hook_PostModsInit PostModsInit;
        internal static void RunPostModsInit(global::RainWorld self, orig_PostModsInit body) => HookChain.Chain(PostModsInit, body, (h, o) => s => h(o, s))(self);
    }

    public static class Room
    {
        public delegate void orig_Loaded(global::Room self);
        public delegate void hook_Loaded(orig_Loaded orig, global::Room self);
        public static event hook_Loaded Loaded;
        internal static void RunLoaded(global::Room self, orig_Loaded body) => HookChain.Chain(Loaded, body, (h, o) => s => h(o, s))(self);
    }

    public static class HardmodeStart
    {
        public delegate void orig_ctor(global::HardmodeStart self, global::Room room);
        public delegate void hook_ctor(orig_ctor orig, global::HardmodeStart self, global::Room room);
        public static event hook_ctor ctor;
        internal static void RunCtor(global::HardmodeStart self, global::Room room, orig_ctor body) => HookChain.Chain(ctor, body, (h, o) => (s, r) => h(o, s, r))(self, room);
    }

    public static class SaveState
    {
        public delegate void orig_SessionEnded(global::SaveState self, global::RainWorldGame game, bool survived, bool newMalnourished);
        public delegate void hook_SessionEnded(orig_SessionEnded orig, global::SaveState self, global::RainWorldGame game, bool survived, bool newMalnourished);
        public static event hook_SessionEnded SessionEnded;
        internal static void RunSessionEnded(global::SaveState self, global::RainWorldGame game, bool survived, bool newMalnourished, orig_SessionEnded body) =>
            HookChain.Chain(SessionEnded, body, (h, o) => (s, g, a, b) => h(o, s, g, a, b))(self, game, survived, newMalnourished);
    }

    public static class GameSession
    {
        public delegate void orig_ctor(global::GameSession self, global::RainWorldGame game);
        public delegate void hook_ctor(orig_ctor orig, global::GameSession self, global::RainWorldGame game);
        public static event hook_ctor ctor;
        internal static void RunCtor(global::GameSession self, global::RainWorldGame game, orig_ctor body) => HookChain.Chain(ctor, body, (h, o) => (s, g) => h(o, s, g))(self, game);
    }
}
