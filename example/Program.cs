// Plays the host's part: BepInEx loads the mod, the game runs mod init, opens the mod's options,
// loads the rooms of a file, runs the two starts and ends the session.
using System;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using ItemRandomizer;
using Menu.Remix.MixedUI;

// Every argument after the room file is key=value, e.g. MSC=true or WeaponWeight=0.5.
string[][] options = args.Skip(1).Select(a => a.Split('=')).ToArray();
// MSC is set before the plug-in loads and mod init runs, because the game's OnModsInit registers
// the MSC values only while MSC is on.
ModManager.MSC = options.Any(o => o[0] == "MSC" && bool.Parse(o[1]));
Chainloader.LoadPlugins(typeof(Plugin).Assembly);
RainWorld rainWorld = new();
rainWorld.OnModsInit();
rainWorld.PostModsInit();

OptionInterface oi = MachineConnector.GetRegisteredOI("eldelix.itemrandomizer");
// The other options are written by key into the registered options before Initialize builds the
// tab, so the listing shows them; a key with no configurable throws.
foreach (string[] o in options.Where(o => o[0] != "MSC")) oi.config.configurables[o[0]].ValueString = o[1];
oi.Initialize();
foreach (UIelement e in oi.Tabs[0].items)
    Console.WriteLine($"{oi.Tabs[0].name}: {e.GetType().Name} " + (e is UIconfig c ? $"{c.cfg.key} = {c.cfg.ValueString}: {e.description}" : ((OpLabel)e).text));

RainWorldGame game = new();
World world = new(game);
new GameSession(game);
string[] flags = ["shelter", "gate", "outpost"];
// Each kept line is a room name and then words: shelter, gate and outpost set the room's flags,
// and every other word becomes an unregistered item of that type, with x set to its place in the
// room.
Room[] rooms = File.ReadAllLines(args[0]).Where(l => l.Trim() != "" && !l.StartsWith("#")).Select(line =>
{
    string[] w = line.Split([' '], StringSplitOptions.RemoveEmptyEntries);
    AbstractRoom room = new() { shelter = w.Contains("shelter"), gate = w.Contains("gate"), scavengerOutpost = w.Contains("outpost") };
    foreach (string item in w.Skip(1).Where(i => !flags.Contains(i)))
        room.AddEntity(new AbstractPhysicalObject(world, new(item, false), null, new(0, room.entities.Count, 0), game.GetNewID()));
    Console.WriteLine($"Room {string.Join(" ", w.Where(flags.Contains).Prepend(w[0]))}\n  before: {Items(room)}");
    // Building and loading the room runs the Room.Loaded hooks, so the second listing shows what
    // they changed.
    Room realized = new(game, world, room);
    realized.Loaded();
    Console.WriteLine($"  after:  {Items(room)}");
    return realized;
}).ToArray();
string first = Items(rooms[0].abstractRoom);
// The first load cleared firstTimeRealized, so this load shows whether the hooks leave a room that
// was already seen alone.
rooms[0].Loaded();
Console.WriteLine($"First room loaded again: {(Items(rooms[0].abstractRoom) == first ? "unchanged" : "CHANGED")}");

Room startRoom = new(game, world, new());
HardmodeStart start = new(startRoom);
start.SinglePlayerUpdate();
Console.WriteLine($"Hunter-style start: spear {Item(start.spear)}, neuron {Item(start.nshSwarmer)}, stomach {Item(game.player.objectInStomach)}");
new MoreSlugcats.MSCRoomSpecificScript.DS_RIVSTARTcutscene(startRoom).Update(false);
Console.WriteLine($"Cutscene start: stomach {Item(game.player.objectInStomach)}");
new SaveState().SessionEnded(game, true, false);
Console.WriteLine($"Session ended: {Hooks.placedIDs.Count} replacements still tracked");

static string Item(AbstractPhysicalObject o) => $"{o.type} ({o.GetType().Name})";
static string Items(AbstractRoom room) => string.Join(", ", room.entities.Cast<AbstractPhysicalObject>().Select(Item));
