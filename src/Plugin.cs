/*
 * BepInEx entry point: OnEnable creates the options and logger and hooks mod initialization;
 * OnModsInit registers the options screen and applies Hooks, and PostModsInit fills the random
 * pools before any session begins.
 */
using BepInEx;
using BepInEx.Logging;
using BepInEx.Bootstrap;
using UnityEngine;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using System.Security.Permissions;

namespace ItemRandomizer;
#pragma warning disable CS0618

[BepInPlugin("eldelix.itemrandomizer", "Item Randomizer", "1.0")]
public class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Set on the first OnModsInit so later calls neither register the options nor apply the hooks
    /// again.
    /// </summary>
    public static bool AppliedAlreadyDontDoItAgainPlease = false;
    internal static ManualLogSource logger;

    public static RandoOptions Options;

    public void OnEnable()
    {
        Options = new();
        logger = Logger;
        On.RainWorld.OnModsInit += OnModsInit;

        On.RainWorld.PostModsInit += RainWorld_PostModsInit;
    }

    public void RainWorld_PostModsInit(On.RainWorld.orig_PostModsInit orig, RainWorld self)
    {
        orig(self);

        Hooks.FillRandomsList();
    }

    public void OnDisable()
    {
        logger = null;
    }

    // Add hooks
    public static void OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld raingame)
    {
        orig(raingame);
        if (!AppliedAlreadyDontDoItAgainPlease)
        {
            AppliedAlreadyDontDoItAgainPlease = true;

            MachineConnector.SetRegisteredOI("eldelix.itemrandomizer", Options);

            Hooks.Apply();
        }
    }
}
#pragma warning restore CS0618
