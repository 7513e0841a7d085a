/*
 * Checks the randomizer's room hooks. Each test starts a fresh session with Mod.Session, builds a
 * room of given item types, calls Loaded and inspects the entities that remain. The session
 * options (key items, shelters, weapon weight, MSC) decide which rooms and items are replaced.
 * Hooks.placedIDs is shared state holding the IDs of placed items.
 */
using System;
using System.Linq;
using Xunit;
using ObjectType = AbstractPhysicalObject.AbstractObjectType;

namespace ItemRandomizer.Tests;

public class RoomTests
{
    /// <summary>
    /// Casts every entity, so these rooms must hold only items. A new array on each call keeps
    /// "before" snapshots apart from later reads.
    /// </summary>
    static AbstractPhysicalObject[] Items(Room room) => room.abstractRoom.entities.Cast<AbstractPhysicalObject>().ToArray();

    [Fact]
    public void FirstRealizedShelterGetsEveryPoolItemAndKeyItemReplacedWithTheirOptionsOn()
    {
        Mod.Session(keyItems: true, shelters: true);
        Room room = Mod.Room(ObjectType.Rock, ObjectType.DangleFruit, ObjectType.NSHSwarmer);
        room.abstractRoom.shelter = true;
        AbstractPhysicalObject[] before = Items(room);
        room.Loaded();
        // Replaced objects are only flagged for deletion, so they can still be inspected here.
        Assert.All(before, o => Assert.True(o.slatedForDeletion));
        // New items take the old positions in the same order.
        Assert.Equal(before.Select(o => o.pos), Items(room).Select(o => o.pos));
        Assert.All(Items(room), o => Assert.Contains(o.ID, Hooks.placedIDs));
    }

    [Fact]
    public void RoomsAndItemsThatAreLeftAlone()
    {
        Mod.Session();
        // Each room meets a single skip condition: a gate, a room realized before, a shelter while
        // shelters are off, or an item already placed.
        Room gate = Mod.Room(ObjectType.Rock), loadedBefore = Mod.Room(ObjectType.Rock), shelter = Mod.Room(ObjectType.Rock), replaced = Mod.Room(ObjectType.Rock);
        gate.abstractRoom.gate = true;
        loadedBefore.abstractRoom.firstTimeRealized = false;
        shelter.abstractRoom.shelter = true;
        Hooks.placedIDs.Add(Items(replaced)[0].ID);
        // The last: a key item of the pool, after key items were turned off.
        Room[] rooms = [gate, loadedBefore, shelter, replaced, Mod.Room(ObjectType.SeedCob), Mod.Room(ObjectType.NSHSwarmer)];
        Plugin.Options.KeyItemRandom.Value = false;
        foreach (Room room in rooms)
        {
            AbstractPhysicalObject[] before = Items(room);
            room.Loaded();
            // Array equality compares elements by reference, so the very same objects must stay in
            // the same order.
            Assert.Equal(before, Items(room));
        }
    }

    [Fact]
    public void ScavengerOutpostsGetWeaponsOnly()
    {
        Mod.Session();
        // Thirty non-weapon fruits make it likely that any non-weapon left behind fails the check.
        Room room = Mod.Room(Enumerable.Repeat(ObjectType.DangleFruit, 30).ToArray());
        room.abstractRoom.scavengerOutpost = true;
        room.Loaded();
        Assert.All(Items(room), o => Assert.True(Hooks.IsWeapon(o.type)));
    }

    [Fact]
    public void FullWeaponWeightDrawsOnlyWeapons()
    {
        Mod.Session(weight: 1);
        // With weight 1, all 100 draws must be weapons.
        for (int i = 0; i < 100; i++) Assert.True(Hooks.IsWeapon(Hooks.RandomItemType(false)));
    }

    [Fact]
    public void GetCorrectAPOBuildsTheClassOfEachType()
    {
        Mod.Session(msc: true);
        (string, Type)[] classes = [("Spear", typeof(AbstractSpear)), ("EggBugEgg", typeof(EggBugEgg.AbstractBugEgg)), ("FireEgg", typeof(MoreSlugcats.FireEgg.AbstractBugEgg)), ("BubbleGrass", typeof(BubbleGrass.AbstractBubbleGrass)), ("DataPearl", typeof(DataPearl.AbstractDataPearl)), ("PebblesPearl", typeof(DataPearl.AbstractDataPearl)), ("LillyPuck", typeof(MoreSlugcats.LillyPuck.AbstractLillyPuck)), ("SeedCob", typeof(SeedCob.AbstractSeedCob)), ("SporePlant", typeof(SporePlant.AbstractSporePlant)), ("WaterNut", typeof(WaterNut.AbstractWaterNut)), ("DangleFruit", typeof(AbstractConsumable)), ("OverseerCarcass", typeof(OverseerCarcass.AbstractOverseerCarcass)), ("VultureMask", typeof(VultureMask.AbstractVultureMask)), ("Rock", typeof(AbstractPhysicalObject))];
        // Every variant of a type must have its class; the pearl cases build subclasses and types of their own.
        foreach ((string name, Type expected) in classes)
        {
            ObjectType type = new(name, false);
            // The 20 builds per type catch variants that are chosen at random.
            for (int i = 0; i < 20; i++)
            {
                AbstractPhysicalObject apo = Hooks.GetCorrectAPO(type, Mod.World, new(3, 4, 5));
                Assert.Equal(new(3, 4, 5), apo.pos);
                if (expected == typeof(DataPearl.AbstractDataPearl)) Assert.IsAssignableFrom(expected, apo);
                else Assert.Equal((expected, type), (apo.GetType(), apo.type));
            }
        }
        // No MSC pearls without MSC.
        Mod.Session();
        // Contains tests for a substring of the joined string, so each "type class" pair must be
        // one of the two listed.
        Assert.All(Enumerable.Range(0, 50).Select(_ => Hooks.GetCorrectAPO(ObjectType.DataPearl, Mod.World, new(3, 4, 5))), p => Assert.Contains($"{p.type} {p.GetType().Name}", "DataPearl AbstractDataPearl PebblesPearl AbstractPebblesPearl"));
    }
}
