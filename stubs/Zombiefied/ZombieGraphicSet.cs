// Stand-in for the Zombiefied mod: only the apparel graphic lookup of its zombie renderer.
using System.Runtime.CompilerServices;
using RimWorld;
using Verse;

namespace Zombiefied
{
    public static class ZombieGraphicSet
    {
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
