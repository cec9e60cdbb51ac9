// Stand-in for the GraphicApparelDetour mod: its own TryGetGraphicApparel, put in place of the game's
// at startup by a Harmony prefix.
using System.Runtime.CompilerServices;
using HarmonyLib;
using RimWorld;
using Verse;

namespace GraphicApparelDetour
{
    /// <summary>
    /// At startup a Harmony prefix goes on the game's TryGetGraphicApparel; it calls this class's
    /// own copy and returns false, so the game's body is skipped.
    /// </summary>
    [StaticConstructorOnStartup]
    public static class ApparelGraphicRecordGetter
    {
        static ApparelGraphicRecordGetter()
        {
            new Harmony("GraphicApparelDetour").Patch(AccessTools.Method(typeof(RimWorld.ApparelGraphicRecordGetter), "TryGetGraphicApparel"), new HarmonyMethod(typeof(ApparelGraphicRecordGetter), nameof(Detour)));
        }

        private static bool Detour(Apparel apparel, BodyTypeDef bodyType, ref ApparelGraphicRecord rec, ref bool __result)
        {
            __result = TryGetGraphicApparel(apparel, bodyType, out rec);
            return false;
        }

        /// <summary>
        /// Builds the record as the game does.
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
