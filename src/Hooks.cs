/*
 * Replaces items with randomly chosen ones the first time each room is realized, and swaps the
 * items that HardmodeStart and the DS_RIVSTARTcutscene script hand out. Each hook picks a type
 * with RandomItemType from the shared Randoms pool and builds it with GetCorrectAPO, which chooses
 * the constructor and random settings for that type. Each object placed by Room_Loaded or
 * HardmodeStart_ctor has its ID recorded in placedIDs so later room loads skip it, and that list
 * is cleared when a session starts or ends. FillRandomsList must run before RandomItemType, since
 * the pool is otherwise empty.
 */
using System;
using System.Collections.Generic;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using RWCustom;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ItemRandomizer;

public class Hooks
{
    /// <summary>
    /// IDs of objects placed by Room_Loaded and HardmodeStart_ctor; Room_Loaded skips any listed
    /// ID, so those objects are never replaced a second time.
    /// </summary>
    public static List<EntityID> placedIDs = new();

    /// <summary>
    /// One list serves two roles: Room_Loaded replaces objects whose type is here, and
    /// RandomItemType draws from it, so adding a type makes it both replaceable and a possible
    /// result.
    /// </summary>
    public static List<AbstractPhysicalObject.AbstractObjectType> Randoms = new();

    /// <summary>
    /// Names of every registered data pearl type except Spearmasterpearl, read by GetCorrectAPO
    /// when key items are randomized.
    /// </summary>
    public static List<string> RandomPearls = new();

    /// <summary>
    /// Clears before adding, so repeat calls rebuild the pool instead of duplicating it. MSC types
    /// are made by name with registration off. With KeyItemRandom on, NSHSwarmer and, under MSC,
    /// EnergyCell join the pool, which also makes them replaceable in rooms.
    /// </summary>
    public static void FillRandomsList()
    {
        Randoms.Clear();
        RandomPearls.Clear();

        Randoms.AddRange([
            AbstractPhysicalObject.AbstractObjectType.Rock,
            AbstractPhysicalObject.AbstractObjectType.Spear,
            AbstractPhysicalObject.AbstractObjectType.FlareBomb,
            AbstractPhysicalObject.AbstractObjectType.VultureMask,
            AbstractPhysicalObject.AbstractObjectType.PuffBall,
            AbstractPhysicalObject.AbstractObjectType.DangleFruit,
            AbstractPhysicalObject.AbstractObjectType.PebblesPearl,
            AbstractPhysicalObject.AbstractObjectType.SLOracleSwarmer,
            AbstractPhysicalObject.AbstractObjectType.SSOracleSwarmer,
            AbstractPhysicalObject.AbstractObjectType.DataPearl,
            AbstractPhysicalObject.AbstractObjectType.WaterNut,
            AbstractPhysicalObject.AbstractObjectType.JellyFish,
            AbstractPhysicalObject.AbstractObjectType.Mushroom,
            AbstractPhysicalObject.AbstractObjectType.FirecrackerPlant,
            AbstractPhysicalObject.AbstractObjectType.SlimeMold,
            AbstractPhysicalObject.AbstractObjectType.FlyLure,
            AbstractPhysicalObject.AbstractObjectType.ScavengerBomb,
            AbstractPhysicalObject.AbstractObjectType.SporePlant,
            AbstractPhysicalObject.AbstractObjectType.Lantern,
            AbstractPhysicalObject.AbstractObjectType.KarmaFlower,
            AbstractPhysicalObject.AbstractObjectType.EggBugEgg,
            AbstractPhysicalObject.AbstractObjectType.NeedleEgg,
            AbstractPhysicalObject.AbstractObjectType.BubbleGrass,
            AbstractPhysicalObject.AbstractObjectType.OverseerCarcass,
            ]);
        if (ModManager.MSC)
        {
            Randoms.AddRange([
                new AbstractPhysicalObject.AbstractObjectType("SingularityBomb", false),
                new AbstractPhysicalObject.AbstractObjectType("FireEgg", false),
                new AbstractPhysicalObject.AbstractObjectType("Seed", false),
                new AbstractPhysicalObject.AbstractObjectType("GooieDuck", false),
                new AbstractPhysicalObject.AbstractObjectType("LillyPuck", false),
                new AbstractPhysicalObject.AbstractObjectType("GlowWeed", false),
                new AbstractPhysicalObject.AbstractObjectType("DandelionPeach", false),
                ]);
        }
        if (Plugin.Options.KeyItemRandom.Value)
        {
            Randoms.AddRange([AbstractPhysicalObject.AbstractObjectType.NSHSwarmer]);
            if (ModManager.MSC)
            {
                Randoms.AddRange([new AbstractPhysicalObject.AbstractObjectType("EnergyCell", false)]);
            }
        }
        RandomPearls.AddRange(ExtEnum<DataPearl.AbstractDataPearl.DataPearlType>.values.entries);
        RandomPearls.Remove("Spearmasterpearl");
    }

    /// <summary>
    /// Plugin calls this once behind its flag, so the hooks are not stacked.
    /// </summary>
    public static void Apply()
    {
        On.Room.Loaded += Room_Loaded;
        On.HardmodeStart.ctor += HardmodeStart_ctor;
        On.SaveState.SessionEnded += SaveState_SessionEnded;
        On.GameSession.ctor += GameSession_ctor;
        IL.HardmodeStart.SinglePlayerUpdate += HardmodeStart_SinglePlayerUpdateIL;
        IL.MoreSlugcats.MSCRoomSpecificScript.DS_RIVSTARTcutscene.Update += DS_RIVSTARTcutscene_Update;
    }

    /// <summary>
    /// Clears placedIDs and refills the pools after the original constructor, so each session
    /// starts with the current option values.
    /// </summary>
    public static void GameSession_ctor(On.GameSession.orig_ctor orig, GameSession self, RainWorldGame game)
    {
        orig(self, game);
        placedIDs.Clear();
        FillRandomsList();
    }

    /// <summary>
    /// Finds the first store into Player.objectInStomach; at that point the value about to be
    /// stored is on the stack. Loading this and calling the delegate swaps that value for the
    /// delegate's result, so with KeyItemRandom on the player gets a random item at the original's
    /// position. If no store is found, the method is left unchanged and the IL is logged.
    /// </summary>
    public static void DS_RIVSTARTcutscene_Update(ILContext il)
    {
        ILCursor c = new(il);

        if (c.TryGotoNext([x => x.MatchStfld<Player>("objectInStomach")]))
        {
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Func<AbstractPhysicalObject, MoreSlugcats.MSCRoomSpecificScript.DS_RIVSTARTcutscene, AbstractPhysicalObject>>((orig, self) =>
            {
                if (Plugin.Options.KeyItemRandom.Value)
                {
                    orig = GetCorrectAPO(RandomItemType(false), self.room.world, orig.pos);
                }


                return orig;
            });
        }
        else
        {
            Plugin.logger.LogError("DS_RIVSTARTcutscene_Update FAILED! " + il);
        }
    }

    /// <summary>
    /// Same patch as DS_RIVSTARTcutscene_Update, applied to HardmodeStart.SinglePlayerUpdate; the
    /// delegate gets the HardmodeStart instance to reach its room's world.
    /// </summary>
    public static void HardmodeStart_SinglePlayerUpdateIL(ILContext il)
    {
        ILCursor c = new(il);

        if (c.TryGotoNext([x => x.MatchStfld<Player>("objectInStomach")]))
        {
            c.Emit(OpCodes.Ldarg_0);
            c.EmitDelegate<Func<AbstractPhysicalObject, HardmodeStart, AbstractPhysicalObject>>((orig, self) =>
            {
                if (Plugin.Options.KeyItemRandom.Value)
                {
                    // Passing bias false lets WeaponWeight shape the pick.
                    orig = GetCorrectAPO(RandomItemType(false), self.room.world, orig.pos);
                }


                return orig;
            });
        }
        else
        {
            Plugin.logger.LogError("HardmodeStart_SinglePlayerUpdateIL FAILED! " + il);
        }
    }

    #region game
    public static void SaveState_SessionEnded(On.SaveState.orig_SessionEnded orig, SaveState self, RainWorldGame game, bool survived, bool newMalnourished)
    {
        orig(self, game, survived, newMalnourished);
        // Clearing here keeps IDs from one cycle out of the next.
        placedIDs.Clear();
    }


    /// <summary>
    /// After the original constructor, the spear and key item are each removed from the room,
    /// rebuilt at the same position and added back. The spear stays a spear with a random variant
    /// from GetCorrectAPO; the key item becomes any pool type, and only when KeyItemRandom is on.
    /// Both IDs go into placedIDs so Room_Loaded leaves them alone.
    /// </summary>
    public static void HardmodeStart_ctor(On.HardmodeStart.orig_ctor orig, HardmodeStart self, Room room)
    {
        orig(self, room);

        // The old object must be removed before self.spear is overwritten, or it would stay in the
        // room.
        room.abstractRoom.RemoveEntity(self.spear);
        self.spear = GetCorrectAPO(AbstractPhysicalObject.AbstractObjectType.Spear, room.world, self.spear.pos) as AbstractSpear;
        room.abstractRoom.AddEntity(self.spear);
        placedIDs.Add(self.spear.ID);

        if (Plugin.Options.KeyItemRandom.Value)
        {
            room.abstractRoom.RemoveEntity(self.nshSwarmer);
            self.nshSwarmer = GetCorrectAPO(RandomItemType(false), room.world, self.nshSwarmer.pos);
            placedIDs.Add(self.nshSwarmer.ID);
            room.abstractRoom.AddEntity(self.nshSwarmer);
        }
    }

    /// <summary>
    /// The flag is read before orig so it reflects the room's state when this load began. Matches
    /// go into toRemove and their replacements into a second list, because the entity list cannot
    /// be changed while the foreach walks it; both changes are applied after the loop.
    /// </summary>
    public static void Room_Loaded(On.Room.orig_Loaded orig, Room self)
    {
        bool wasFirstTimeRealized = self.abstractRoom.firstTimeRealized;
        orig(self);

        if (wasFirstTimeRealized && self.game != null && !self.abstractRoom.gate)
        {
            List<AbstractPhysicalObject> toRemove = new List<AbstractPhysicalObject>();
            List<AbstractPhysicalObject> replacements = new();

            foreach (AbstractWorldEntity entity in self.abstractRoom.entities)
            {
                if (entity is AbstractPhysicalObject apo)
                {
                    if (Randoms.Contains(apo.type))
                    {
                        if (placedIDs.Contains(apo.ID)) { continue; }
                        // Shelter items are randomized only when RandomizeShelters is true. Items that
                        // use a persistent tracker are left alone unless key items are randomized.
                        if ((!self.abstractRoom.shelter || Plugin.Options.RandomizeShelters.Value) && !(AbstractPhysicalObject.UsesAPersistantTracker(apo) && !Plugin.Options.KeyItemRandom.Value))
                        {
                            WorldCoordinate worldCoordinate = apo.pos;
                            apo.LoseAllStuckObjects();
                            apo.Destroy();
                            toRemove.Add(apo);

                            //now replace it
                            AbstractPhysicalObject.AbstractObjectType item = RandomItemType(self.abstractRoom.scavengerOutpost);

                            // Scavenger outposts pass bias true, so their replacements are always
                            // weapons; the new object takes the old one's position.
                            AbstractPhysicalObject replacement = GetCorrectAPO(item, self.world, worldCoordinate);

                            replacements.Add(replacement);
                            placedIDs.Add(replacement.ID);
                        }
                    }
                }
            }

            // Replacements are appended at the end, not at the positions of the objects they
            // replace.
            self.abstractRoom.entities.RemoveAll(x => x is AbstractPhysicalObject apo && toRemove.Contains(apo));
            self.abstractRoom.entities.AddRange(replacements);
        }
    }

    /// <summary>
    /// Builds an object of the given type at position with a fresh game ID, using the subtype and
    /// arguments that type needs, but does not add it to any room; callers do that. The first
    /// matching branch returns, so the specific types are tested before the AbstractConsumable
    /// branch, and a type with no branch becomes a plain AbstractPhysicalObject.
    /// </summary>
    public static AbstractPhysicalObject GetCorrectAPO(AbstractPhysicalObject.AbstractObjectType type, World world, WorldCoordinate position) // oh god
    {
        if (type == AbstractPhysicalObject.AbstractObjectType.Spear)
        {
            // Integer Random.Range excludes its upper bound, so the roll is 0 to 3 with MSC and 0
            // to 1 without; cases 2 and 3 only occur under MSC, and needle in case 1 is only ever
            // set under MSC.
            switch (Random.Range(0, 4 - (ModManager.MSC ? 0 : 2)))
            {
                case 0:
                    return new AbstractSpear(world, null, position, world.game.GetNewID(), true)
                    {
                    };
                case 1:
                    return new AbstractSpear(world, null, position, world.game.GetNewID(), false)
                    {
                        needle = ModManager.MSC && Random.value < 0.5f,
                    };
                case 2:
                    // Mathf.Lerp clamps its factor to 0..1, so this float always lies between 0.35
                    // and 0.6, near 0.475 when the variation stays close to 0.5; the egg branches
                    // below use the same pattern with their own ranges.
                    return new AbstractSpear(world, null, position, world.game.GetNewID(), false, Mathf.Lerp(0.35f, 0.6f, Custom.ClampedRandomVariation(0.5f, 0.5f, 2f)))
                    {
                    };
                case 3:
                    return new AbstractSpear(world, null, position, world.game.GetNewID(), false, true)
                    {
                    };
            }
        }

        if (type == AbstractPhysicalObject.AbstractObjectType.EggBugEgg)
        {
            return new EggBugEgg.AbstractBugEgg(world, null, position, world.game.GetNewID(), Mathf.Lerp(-0.15f, 0.1f, Custom.ClampedRandomVariation(0.5f, 0.5f, 2f)))
            {
            };
        }

        if (type == MoreSlugcats.MoreSlugcatsEnums.AbstractObjectType.FireEgg)
        {
            return new MoreSlugcats.FireEgg.AbstractBugEgg(world, null, position, world.game.GetNewID(), Mathf.Lerp(0.35f, 0.6f, Custom.ClampedRandomVariation(0.5f, 0.5f, 2f)))
            {
            };
        }

        if (type == AbstractPhysicalObject.AbstractObjectType.BubbleGrass)
        {
            return new BubbleGrass.AbstractBubbleGrass(world, null, position, world.game.GetNewID(), 1f, -1, -1, null)
            {

            };
        }

        if (type == AbstractPhysicalObject.AbstractObjectType.DataPearl || type == AbstractPhysicalObject.AbstractObjectType.PebblesPearl)
        {
            // Without key-item randomization or MSC the roll is 0..1, so halcyon and spearmaster
            // pearls only appear when the option and MSC are on.
            switch (Random.Range(0, 4 - (Plugin.Options.KeyItemRandom.Value && ModManager.MSC ? 0 : 2)))
            {
                case 0:
                    // With KeyItemRandom on, the pearl type is any name from RandomPearls made by
                    // name; otherwise it is Misc.
                    return new DataPearl.AbstractDataPearl(world, AbstractPhysicalObject.AbstractObjectType.DataPearl, null, position, world.game.GetNewID(), -1, -1, null, Plugin.Options.KeyItemRandom.Value ? new DataPearl.AbstractDataPearl.DataPearlType(RandomPearls[Random.Range(0, RandomPearls.Count)], false) : DataPearl.AbstractDataPearl.DataPearlType.Misc)
                    {



                    };
                case 1:
                    return new PebblesPearl.AbstractPebblesPearl(world, null, position, world.game.GetNewID(), -1, -1, null, Random.value < 0.5f ? 1 : 0, Random.value < 0.5f ? 1 : -1)
                    {

                    };

                case 2:
                    // A DataPearl whose object type is HalcyonPearl, made by name, with pearl type
                    // RM.
                    return new DataPearl.AbstractDataPearl(world, new AbstractPhysicalObject.AbstractObjectType("HalcyonPearl", false),
                        null, position, world.game.GetNewID(), -1, -1, null, MoreSlugcats.MoreSlugcatsEnums.DataPearlType.RM)
                    {

                    };
                case 3:
                    return new MoreSlugcats.SpearMasterPearl.AbstractSpearMasterPearl(world, null, position, world.game.GetNewID(), -1, -1, null)
                    {
                        broadcastTagged = Random.value < 0.5f,

                    };
            }
        }

        if (type == MoreSlugcats.MoreSlugcatsEnums.AbstractObjectType.LillyPuck)
        {
            return new MoreSlugcats.LillyPuck.AbstractLillyPuck(world, null, position, world.game.GetNewID(), 3, -1, -1, null)
            {

            };
        }

        if (type == AbstractPhysicalObject.AbstractObjectType.SeedCob)
        {
            return new SeedCob.AbstractSeedCob(world, null, position, world.game.GetNewID(), -1, -1, false, null)
            {

            };
        }

        if (type == AbstractPhysicalObject.AbstractObjectType.SporePlant)
        {
            return new SporePlant.AbstractSporePlant(world, null, position, world.game.GetNewID(), -1, -1, null, false, true)
            {

            };
        }

        if (type == AbstractPhysicalObject.AbstractObjectType.WaterNut)
        {
            return new WaterNut.AbstractWaterNut(world, null, position, world.game.GetNewID(), -1, -1, null, Random.value < 0.5f)
            {

            };
        }

        // Only types with no branch above reach this; consumables get an AbstractConsumable and
        // the rest fall to the plain object below.
        if (AbstractConsumable.IsTypeConsumable(type))
        {
            return new AbstractConsumable(world, type, null, position, world.game.GetNewID(), -1, -1, null)
            {

            };
        }

        if (type == AbstractPhysicalObject.AbstractObjectType.OverseerCarcass)
        {
            return new OverseerCarcass.AbstractOverseerCarcass(world, null, position, world.game.GetNewID(), new Color(Random.value, Random.value, Random.value), 1)
            {

            };
        }

        if (type == AbstractPhysicalObject.AbstractObjectType.VultureMask)
        {
            return new VultureMask.AbstractVultureMask(world, null, position, world.game.GetNewID(), Random.Range(0, 4000), Random.value < 0.5f)
            {

            };
        }

        return new AbstractPhysicalObject(world, type, null, position, world.game.GetNewID())
        {

        };
    }


    /// <summary>
    /// Draws from a copy of Randoms, so removals never shrink the shared pool. A weapon is kept on
    /// first draw; a non-weapon is discarded and the draw repeated always when bias is true,
    /// otherwise when Random.value is below WeaponWeight. With WeaponWeight 0, Random.value &lt; 0
    /// never holds, so the first draw is kept and every type is equally likely. Rock and Spear are
    /// in Randoms after FillRandomsList, so a weapon remains for the loop to stop on.
    /// </summary>
    public static AbstractPhysicalObject.AbstractObjectType RandomItemType(bool bias)
    {
        List<AbstractPhysicalObject.AbstractObjectType> objs = new List<AbstractPhysicalObject.AbstractObjectType>();
        objs.AddRange(Randoms);
        AbstractPhysicalObject.AbstractObjectType type;

        while (true)
        {
            type = objs[Random.Range(0, objs.Count)];
            if (!IsWeapon(type) && (bias || Random.value < Plugin.Options.WeaponWeight.Value))
            {
                objs.Remove(type);
                continue;
            }
            break;
        }
        return type;
    }

    /// <summary>
    /// Types listed here are never discarded by RandomItemType; the MSC types are compared against
    /// instances made by name.
    /// </summary>
    public static bool IsWeapon(AbstractPhysicalObject.AbstractObjectType type)
    {
        return type == AbstractPhysicalObject.AbstractObjectType.Spear
            || type == AbstractPhysicalObject.AbstractObjectType.Rock
            || type == AbstractPhysicalObject.AbstractObjectType.ScavengerBomb
            || type == AbstractPhysicalObject.AbstractObjectType.SporePlant
            || type == AbstractPhysicalObject.AbstractObjectType.FlareBomb
            || type == AbstractPhysicalObject.AbstractObjectType.PuffBall
            || type == new AbstractPhysicalObject.AbstractObjectType("SingularityBomb", false)
            || type == new AbstractPhysicalObject.AbstractObjectType("FireEgg", false);
    }
    #endregion
}
