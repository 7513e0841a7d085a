/*
 * Tests the mod the way the host runs it: the static Mod class loads the plug-in once with MSC on
 * and runs mod init, and each test first calls Mod.Session with its options, then builds rooms,
 * starts or sessions and checks the result. Game and hook state is static and shared by every
 * test, so parallel test runs are disabled. The checks go through Hooks.placedIDs, the random
 * pools and entity ID numbers, and cover options registered and bound by key, the pool following
 * MSC and the key-item option, tracking cleared per session, and the swaps at the Hunter and
 * cutscene starts.
 */
using System.Linq;
using BepInEx.Bootstrap;
using Menu.Remix.MixedUI;
using Xunit;
using ObjectType = AbstractPhysicalObject.AbstractObjectType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ItemRandomizer.Tests;

// The mod, loaded once as the host loads it: the game's state is static, so all tests share it.
static class Mod
{
    public static readonly RainWorld RainWorld = new();
    public static readonly RainWorldGame Game = new();
    public static readonly World World = new(Game);

    /// <summary>
    /// Runs once, on the first use of Mod. OnModsInit is called twice here and once more in the
    /// first test, and that test then checks that the start still swaps its spear only once.
    /// </summary>
    static Mod()
    {
        // MSC's values are registered at mod init.
        ModManager.MSC = true;
        Chainloader.LoadPlugins(typeof(Plugin).Assembly);
        RainWorld.OnModsInit();
        RainWorld.OnModsInit();
        RainWorld.PostModsInit();
    }

    /// <summary>
    /// The options are set before the GameSession is built, so its hooks see them; the pool and
    /// tracking tests rely on this.
    /// </summary>
    public static void Session(bool msc = false, bool keyItems = true, bool shelters = false, float weight = 0)
    {
        ModManager.MSC = msc;
        Plugin.Options.KeyItemRandom.Value = keyItems;
        Plugin.Options.RandomizeShelters.Value = shelters;
        Plugin.Options.WeaponWeight.Value = weight;
        new GameSession(Game);
    }

    /// <summary>
    /// Item i sits at x = i and y = 1 with a fresh ID; the room is built but not loaded.
    /// </summary>
    public static Room Room(params ObjectType[] items)
    {
        AbstractRoom room = new();
        foreach (ObjectType type in items) room.AddEntity(new AbstractPhysicalObject(World, type, null, new(0, room.entities.Count, 1), Game.GetNewID()));
        return new(Game, World, room);
    }
}

public class ModTests
{
    [Fact]
    public void LoadedModRegistersItsOptionsAndHooksOnce()
    {
        // With key items off, only the spear is swapped, so a single tracked ID means a single
        // hook.
        Mod.Session(keyItems: false);
        Mod.RainWorld.OnModsInit();
        Assert.Same(Plugin.Options, MachineConnector.GetRegisteredOI("eldelix.itemrandomizer"));
        // One hook on the start swaps the spear once.
        new HardmodeStart(Mod.Room());
        Assert.Single(Hooks.placedIDs);
        // The pool is emptied first, so a filled pool afterwards can only come from PostModsInit.
        Hooks.Randoms.Clear();
        Mod.RainWorld.PostModsInit();
        Assert.NotEmpty(Hooks.Randoms);
    }

    [Fact]
    public void OptionsShowOneTabBoundToTheOptionsAndTakeSavedValues()
    {
        Mod.Session();
        RandoOptions options = (RandoOptions)MachineConnector.GetRegisteredOI("eldelix.itemrandomizer");
        options.Initialize();
        OpTab tab = Assert.Single(options.Tabs);
        Assert.Equal("Config", tab.name);
        UIconfig[] bound = tab.items.OfType<UIconfig>().ToArray();
        Assert.Equal([options.WeaponWeight, options.RandomizeShelters, options.KeyItemRandom], bound.Select(e => e.cfg));
        Assert.All(bound, e => Assert.NotEmpty(e.description));
        Assert.Equal(2, ((OpUpdown)bound[0]).decimalNum);
        // Saved values reach the mod by key; the weapon weight is clamped into 0..1.
        options.config.configurables["KeyItemRandom"].ValueString = "false";
        options.config.configurables["WeaponWeight"].ValueString = "1.5";
        Assert.Equal((false, 1f), (Plugin.Options.KeyItemRandom.Value, Plugin.Options.WeaponWeight.Value));
        options.config.configurables["WeaponWeight"].ValueString = "-2";
        Assert.Equal(0f, Plugin.Options.WeaponWeight.Value);
    }

    [Fact]
    public void SessionsClearTracking()
    {
        Mod.Session();
        // This ID is added by hand: both a new session and the end of a session must drop it.
        Hooks.placedIDs.Add(Mod.Game.GetNewID());
        new GameSession(Mod.Game);
        Assert.Empty(Hooks.placedIDs);
        Hooks.placedIDs.Add(Mod.Game.GetNewID());
        new SaveState().SessionEnded(Mod.Game, true, false);
        Assert.Empty(Hooks.placedIDs);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    [InlineData(true, true)]
    public void PoolFollowsTheModSetAndKeyItemOption(bool msc, bool keyItems)
    {
        Mod.Session(msc, keyItems);
        // An unregistered FireEgg equals the registered one, because ExtEnum compares values by
        // name.
        Assert.Equal(msc, Hooks.Randoms.Contains(new("FireEgg", false)));
        Assert.Equal(keyItems, Hooks.Randoms.Contains(ObjectType.NSHSwarmer));
        Assert.Equal(msc && keyItems, Hooks.Randoms.Contains(new("EnergyCell", false)));
        Assert.Equal(Hooks.Randoms.Count, Hooks.Randoms.Distinct().Count());
        // The registered pearl types, MSC's among them, without the spearmaster's.
        Assert.Contains("RM", Hooks.RandomPearls);
        // RM is present even when MSC is off for this session, because the static setup registered
        // it with MSC on.
        Assert.Equal(ExtEnum<DataPearl.AbstractDataPearl.DataPearlType>.values.entries.Where(p => p != "Spearmasterpearl"), Hooks.RandomPearls);
    }

    // The game's own stomach object takes the next ID, and a swapped one the ID after it.
    static void AssertStomachSwapped(bool swapped, int next) => Assert.Equal(next + (swapped ? 2 : 1), Mod.Game.player.objectInStomach.ID.number);

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HunterStartSwapsSpearNeuronAndStomachItem(bool keyItems)
    {
        Mod.Session(keyItems: keyItems);
        Room room = Mod.Room();
        HardmodeStart start = new(room);
        // Ordering by e != start.spear puts the spear first (false sorts before true), so the room
        // must hold exactly the two objects that the start's fields name.
        Assert.Equal([start.spear, start.nshSwarmer], room.abstractRoom.entities.OrderBy(e => e != start.spear));
        Assert.Equal((true, keyItems), (Hooks.placedIDs.Contains(start.spear.ID), Hooks.placedIDs.Contains(start.nshSwarmer.ID)));
        // The ID is read after the start is built, so the IDs the start uses don't shift the
        // expected numbers.
        int next = Mod.Game.GetNewID().number;
        start.SinglePlayerUpdate();
        AssertStomachSwapped(keyItems, next);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CutsceneStartSwapsStomachItem(bool keyItems)
    {
        Mod.Session(keyItems: keyItems);
        int next = Mod.Game.GetNewID().number;
        new MoreSlugcats.MSCRoomSpecificScript.DS_RIVSTARTcutscene(Mod.Room()).Update(false);
        AssertStomachSwapped(keyItems, next);
    }
}
