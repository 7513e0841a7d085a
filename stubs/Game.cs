// Stand-in for the game's own classes that the mod uses: plain data, and the game's own bodies of
// the hooked methods, run through their On.* hooks (OnHooks.cs) or IL.* edits (ILHooks.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Menu.Remix.MixedUI;
using MoreSlugcats;
using UnityEngine;
using ObjectType = AbstractPhysicalObject.AbstractObjectType;

public static class ModManager
{
    public static bool MSC;
}

public static class MachineConnector
{
    static readonly Dictionary<string, OptionInterface> registered = [];

    public static void SetRegisteredOI(string modId, OptionInterface oi) => registered[modId] = oi;

    public static OptionInterface GetRegisteredOI(string modId) => registered[modId];
}

public class RainWorld
{
    public void OnModsInit() => On.RainWorld.RunOnModsInit(this, self =>
    {
        if (ModManager.MSC) MoreSlugcatsEnums.RegisterValues();
    });

    public void PostModsInit() => On.RainWorld.RunPostModsInit(this, self => { });
}

public class ExtEnumType
{
    public readonly List<string> entries = [];
}

// An extensible enum: values are equal by name, registered or not.
public class ExtEnum<T> where T : ExtEnum<T>
{
    public static readonly ExtEnumType values = new();
    public readonly string value;

    // The game's own values of T are registered before its list is read.
    static ExtEnum() => RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);

    public ExtEnum(string value, bool register)
    {
        this.value = value;
        if (register && !values.entries.Contains(value)) values.entries.Add(value);
    }

    public override string ToString() => value;
    public override bool Equals(object obj) => obj is ExtEnum<T> other && other.value == value;
    public override int GetHashCode() => value.GetHashCode();
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}

public record struct EntityID(int spawner, int number);

public record struct WorldCoordinate(int room, int x, int y);

public class World(RainWorldGame game)
{
    public RainWorldGame game = game;
}

public class RainWorldGame
{
    int nextID;
    public readonly Player player = new();

    public EntityID GetNewID() => new(-1, nextID++);
}

public class Player
{
    public AbstractPhysicalObject objectInStomach;
}

public class GameSession
{
    public GameSession(RainWorldGame game) => On.GameSession.RunCtor(this, game, (self, g) => { });
}

public class SaveState
{
    public void SessionEnded(RainWorldGame game, bool survived, bool newMalnourished) =>
        On.SaveState.RunSessionEnded(this, game, survived, newMalnourished, (self, g, s, m) => { });
}

public class AbstractRoom
{
    public readonly List<AbstractWorldEntity> entities = [];
    public bool firstTimeRealized = true, gate, shelter, scavengerOutpost;

    public void AddEntity(AbstractWorldEntity entity) => entities.Add(entity);
    public void RemoveEntity(AbstractWorldEntity entity) => entities.Remove(entity);
}

public class Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
{
    public RainWorldGame game = game;
    public World world = world;
    public AbstractRoom abstractRoom = abstractRoom;

    public void Loaded() => On.Room.RunLoaded(this, self => self.abstractRoom.firstTimeRealized = false);
}

public class UpdatableAndDeletable
{
    public Room room;
}

public class HardmodeStart : UpdatableAndDeletable
{
    public AbstractSpear spear;
    public AbstractPhysicalObject nshSwarmer;

    // The game places the starting spear and the neuron in the room.
    public HardmodeStart(Room room) => On.HardmodeStart.RunCtor(this, room, (self, r) =>
    {
        self.room = r;
        r.abstractRoom.AddEntity(self.spear = new(r.world, null, new(0, 10, 10), r.game.GetNewID(), false));
        r.abstractRoom.AddEntity(self.nshSwarmer = new(r.world, ObjectType.NSHSwarmer, null, new(0, 12, 10), r.game.GetNewID()));
    });

    public void SinglePlayerUpdate() => IL.HardmodeStart.SinglePlayerUpdateHook.Run((Action)orig_SinglePlayerUpdate);

    // The game's own body, which IL.HardmodeStart.SinglePlayerUpdate edits.
    void orig_SinglePlayerUpdate() => room.game.player.objectInStomach = new(room.world, ObjectType.NSHSwarmer, null, new(0, 10, 10), room.game.GetNewID());
}

public class AbstractWorldEntity { }

public class PhysicalObject { }

public class AbstractPhysicalObject(World world, AbstractPhysicalObject.AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) : AbstractWorldEntity
{
    public AbstractObjectType type = type;
    public WorldCoordinate pos = pos;
    public EntityID ID = ID;
    public bool slatedForDeletion;

    /// <summary>
    /// This body is empty; the game's LoseAllStuckObjects also lets go of every object stuck to
    /// this one.
    /// </summary>
    public void LoseAllStuckObjects() { }
    public void Destroy() => slatedForDeletion = true;

    // The key story items.
    public static bool UsesAPersistantTracker(AbstractPhysicalObject apo) => apo.type == AbstractObjectType.NSHSwarmer || apo.type.value == "EnergyCell";

    public class AbstractObjectType(string value, bool register = true) : ExtEnum<AbstractObjectType>(value, register)
    {
        public static readonly AbstractObjectType Rock = new("Rock"), Spear = new("Spear"), FlareBomb = new("FlareBomb"),
            VultureMask = new("VultureMask"), PuffBall = new("PuffBall"), DangleFruit = new("DangleFruit"), PebblesPearl = new("PebblesPearl"),
            SLOracleSwarmer = new("SLOracleSwarmer"), SSOracleSwarmer = new("SSOracleSwarmer"), DataPearl = new("DataPearl"),
            WaterNut = new("WaterNut"), JellyFish = new("JellyFish"), Mushroom = new("Mushroom"), FirecrackerPlant = new("FirecrackerPlant"),
            SlimeMold = new("SlimeMold"), FlyLure = new("FlyLure"), ScavengerBomb = new("ScavengerBomb"), SporePlant = new("SporePlant"),
            Lantern = new("Lantern"), KarmaFlower = new("KarmaFlower"), EggBugEgg = new("EggBugEgg"), NeedleEgg = new("NeedleEgg"),
            BubbleGrass = new("BubbleGrass"), OverseerCarcass = new("OverseerCarcass"), NSHSwarmer = new("NSHSwarmer"), SeedCob = new("SeedCob");
    }
}

public class AbstractConsumable(World world, ObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData)
    : AbstractPhysicalObject(world, type, realizedObject, pos, ID)
{
    public static bool IsTypeConsumable(ObjectType type) => new[] { ObjectType.FlareBomb, ObjectType.PuffBall, ObjectType.DangleFruit, ObjectType.Mushroom,
        ObjectType.FirecrackerPlant, ObjectType.SlimeMold, ObjectType.FlyLure, ObjectType.KarmaFlower, ObjectType.NeedleEgg, ObjectType.JellyFish }.Contains(type);
}

public class AbstractSpear(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, bool explosive)
    : AbstractPhysicalObject(world, ObjectType.Spear, realizedObject, pos, ID)
{
    public bool needle;

    /// <summary>
    /// Both overloads drop their hue and electric arguments; the game's constructors keep these
    /// values on the spear.
    /// </summary>
    public AbstractSpear(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, bool explosive, float hue) : this(world, realizedObject, pos, ID, explosive) { }
    public AbstractSpear(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, bool explosive, bool electric) : this(world, realizedObject, pos, ID, explosive) { }
}

public class EggBugEgg
{
    public class AbstractBugEgg(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, float hue)
        : AbstractPhysicalObject(world, ObjectType.EggBugEgg, realizedObject, pos, ID);
}

public class BubbleGrass
{
    public class AbstractBubbleGrass(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, float oxygenLeft, int originRoom, int placedObjectIndex, object consumableData)
        : AbstractConsumable(world, ObjectType.BubbleGrass, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData);
}

public class DataPearl
{
    public class AbstractDataPearl(World world, ObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData, AbstractDataPearl.DataPearlType dataPearlType)
        : AbstractConsumable(world, type, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData)
    {
        public class DataPearlType(string value, bool register = true) : ExtEnum<DataPearlType>(value, register)
        {
            public static readonly DataPearlType Misc = new("Misc"), Misc2 = new("Misc2"), CC = new("CC");
        }
    }
}

public class PebblesPearl
{
    public class AbstractPebblesPearl(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData, int color, int number)
        : DataPearl.AbstractDataPearl(world, ObjectType.PebblesPearl, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData, DataPearl.AbstractDataPearl.DataPearlType.Misc);
}

public class SeedCob
{
    public class AbstractSeedCob(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, bool dead, object consumableData)
        : AbstractConsumable(world, ObjectType.SeedCob, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData);
}

public class SporePlant
{
    public class AbstractSporePlant(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData, bool used, bool pacified)
        : AbstractConsumable(world, ObjectType.SporePlant, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData);
}

public class WaterNut
{
    public class AbstractWaterNut(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData, bool swollen)
        : AbstractConsumable(world, ObjectType.WaterNut, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData);
}

public class OverseerCarcass
{
    public class AbstractOverseerCarcass(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, Color color, int ownerIterator)
        : AbstractPhysicalObject(world, ObjectType.OverseerCarcass, realizedObject, pos, ID);
}

public class VultureMask
{
    public class AbstractVultureMask(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int colorSeed, bool king)
        : AbstractPhysicalObject(world, ObjectType.VultureMask, realizedObject, pos, ID);
}
