// Stand-in for the game's RimWorld namespace: only the members that the mod and the stand-in mods call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Verse;

namespace RimWorld
{
    /// <summary>
    /// Sets each public static field of a class marked DefOf to the loaded def of the same name, or
    /// to null when there is none, and holds the body type, layer, story and apparel types;
    /// TryGetGraphicApparel turns an apparel's worn path into a Graphic_Multi record.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefOf : Attribute
    {
    }

    public static class DefOfHelper
    {
        private static bool bindingNow;

        public static IEnumerable<FieldInfo> AllDefOfFields => GenTypes.AllTypes.Where(t => t.IsDefined(typeof(DefOf))).SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static));

        public static void RebindAllDefOfs()
        {
            bindingNow = true;
            foreach (FieldInfo field in AllDefOfFields)
            {
                field.SetValue(null, DirectXmlLoader.defs.GetValueOrDefault(field.Name));
            }
            bindingNow = false;
        }

        public static void EnsureInitializedInCtor(Type defOf)
        {
            if (!bindingNow)
            {
                Console.WriteLine("Warning: " + defOf.Name + " was used before its defs were bound");
            }
        }
    }

    public class BodyTypeDef : Def
    {
    }

    public class ApparelLayerDef : Def
    {
    }

    [DefOf]
    public static class BodyTypeDefOf
    {
        public static BodyTypeDef Male;
        public static BodyTypeDef Female;
        public static BodyTypeDef Thin;
        public static BodyTypeDef Hulk;
        public static BodyTypeDef Fat;
    }

    [DefOf]
    public static class ApparelLayerDefOf
    {
        public static ApparelLayerDef Overhead;
    }

    public class Backstory
    {
        public BodyTypeDef bodyTypeGlobal;
    }

    public class Pawn_StoryTracker
    {
        public Backstory childhood;
        public Backstory adulthood;
        public BodyTypeDef bodyType;
    }

    public class ApparelProperties
    {
        public string wornGraphicPath;
        public List<ApparelLayerDef> layers = new List<ApparelLayerDef>();

        public ApparelLayerDef LastLayer => layers[layers.Count - 1];
    }

    public class Apparel : Thing
    {
        public Color DrawColor => def.graphicData.color;
    }

    public struct ApparelGraphicRecord
    {
        public Graphic graphic;
        public Apparel sourceApparel;

        public ApparelGraphicRecord(Graphic graphic, Apparel sourceApparel)
        {
            this.graphic = graphic;
            this.sourceApparel = sourceApparel;
        }
    }

    public static class ApparelGraphicRecordGetter
    {
        /// <summary>
        /// No record for an empty worn path; overhead apparel draws the worn path itself, the rest
        /// the worn path followed by "_" and the body type's defName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryGetGraphicApparel(Apparel apparel, BodyTypeDef bodyType, out ApparelGraphicRecord rec)
        {
            if (apparel.def.apparel.wornGraphicPath.NullOrEmpty())
            {
                rec = new ApparelGraphicRecord(null, null);
                return false;
            }
            string path = apparel.def.apparel.LastLayer == ApparelLayerDefOf.Overhead ? apparel.def.apparel.wornGraphicPath : apparel.def.apparel.wornGraphicPath + "_" + bodyType.defName;
            rec = new ApparelGraphicRecord(GraphicDatabase.Get<Graphic_Multi>(path, ShaderDatabase.Cutout, apparel.def.graphicData.drawSize, apparel.DrawColor), apparel);
            return true;
        }
    }
}
