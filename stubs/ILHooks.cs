// Stand-in for the generated IL.* hook events. Once a manipulator is added, the stand-in game runs
// the copy of that method's own body that the manipulators edited (ILContext.Compile) instead.
using System;
using System.Reflection.Emit;
using MonoMod.Cil;

namespace IL
{
    sealed class ILHook
    {
        public ILContext.Manipulator manipulators;
        ILContext.Manipulator compiledFor;
        DynamicMethod compiled;

        // body: the game's own body, bound to its object.
        public void Run(Delegate body, params object[] args)
        {
            if (manipulators == null)
            {
                body.DynamicInvoke(args);
                return;
            }
            if (compiledFor != manipulators) (compiled, compiledFor) = (new ILContext(body.Method).Compile(manipulators), manipulators);
            compiled.Invoke(null, [body.Target, .. args]);
        }
    }

    public static class HardmodeStart
    {
        internal static readonly ILHook SinglePlayerUpdateHook = new();

        public static event ILContext.Manipulator SinglePlayerUpdate { add => SinglePlayerUpdateHook.manipulators += value; remove => SinglePlayerUpdateHook.manipulators -= value; }
    }
}

namespace IL.MoreSlugcats
{
    public static class MSCRoomSpecificScript
    {
        public static class DS_RIVSTARTcutscene
        {
            internal static readonly ILHook UpdateHook = new();

            public static event ILContext.Manipulator Update { add => UpdateHook.manipulators += value; remove => UpdateHook.manipulators -= value; }
        }
    }
}
