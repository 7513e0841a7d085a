// Stand-in for the game's MSC classes and its RWCustom helpers that the mod uses.
using System;
using ObjectType = AbstractPhysicalObject.AbstractObjectType;
using PearlType = DataPearl.AbstractDataPearl.DataPearlType;

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        // Null until the game registers them at mod init with MSC on.
        internal static void RegisterValues()
        {
            AbstractObjectType.FireEgg = new("FireEgg");
            AbstractObjectType.LillyPuck = new("LillyPuck");
            DataPearlType.RM = new("RM");
            DataPearlType.Spearmasterpearl = new("Spearmasterpearl");
        }

        public static class AbstractObjectType
        {
            public static ObjectType FireEgg, LillyPuck;
        }

        public static class DataPearlType
        {
            public static PearlType RM, Spearmasterpearl;
        }
    }

    public class FireEgg
    {
        public class AbstractBugEgg(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, float hue)
            : AbstractPhysicalObject(world, MoreSlugcatsEnums.AbstractObjectType.FireEgg, realizedObject, pos, ID);
    }

    public class LillyPuck
    {
        public class AbstractLillyPuck(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int bites, int originRoom, int placedObjectIndex, object consumableData)
            : AbstractConsumable(world, MoreSlugcatsEnums.AbstractObjectType.LillyPuck, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData);
    }

    public class SpearMasterPearl
    {
        public class AbstractSpearMasterPearl(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, object consumableData)
            : DataPearl.AbstractDataPearl(world, ObjectType.DataPearl, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData, MoreSlugcatsEnums.DataPearlType.Spearmasterpearl)
        {
            public bool broadcastTagged;
        }
    }

    public class MSCRoomSpecificScript
    {
        public class DS_RIVSTARTcutscene : UpdatableAndDeletable
        {
            public DS_RIVSTARTcutscene(Room room) => this.room = room;

            public void Update(bool eu) => IL.MoreSlugcats.MSCRoomSpecificScript.DS_RIVSTARTcutscene.UpdateHook.Run((Action<bool>)orig_Update, eu);

            // The game's own body, which IL.MoreSlugcats.MSCRoomSpecificScript.DS_RIVSTARTcutscene.Update edits.
            void orig_Update(bool eu) => room.game.player.objectInStomach = new(room.world, ObjectType.DataPearl, null, new(0, 10, 10), room.game.GetNewID());
        }
    }
}

namespace RWCustom
{
    public static class Custom
    {
        // Random, at most maxDeviation from baseValue, in 0..1; k is left out.
        public static float ClampedRandomVariation(float baseValue, float maxDeviation, float k) =>
            Math.Max(0f, Math.Min(1f, baseValue + maxDeviation * (UnityEngine.Random.value * 2f - 1f)));
    }
}
