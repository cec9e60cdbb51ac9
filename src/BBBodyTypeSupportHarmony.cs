/*
 * Applies all Harmony patches in this assembly at startup. Two prefixes take over apparel graphic
 * lookup for FemaleBB pawns, falling back to the standard female art when FemaleBB art is absent.
 * One prefix patches the game's TryGetGraphicApparel, or GraphicApparelDetour's version when that
 * assembly is loaded. The other patches Zombiefied's renderer only when that mod is present. A
 * postfix on PawnGenerator.GenerateBodyType, active only with AlienRace, reads the race's body
 * types, moves pawns without adulthood off FemaleBB, and rolls the BBbodyOption chances.
 */
using System;
using System.Linq;
using HarmonyLib;
using RimWorld;
using Verse;
using UnityEngine;
using System.Reflection;

namespace BBBodySupport
{
    [StaticConstructorOnStartup]
    static class BBBodyTypeSupportHarmony
    {
        static BBBodyTypeSupportHarmony()
        {
            Harmony harmonyInstance = new Harmony("BBBodySupport.BBBodyTypeSupportHarmony");
            // PatchAll runs each nested [HarmonyPatch] class's Prepare and then TargetMethod to
            // pick what to patch.
            harmonyInstance.PatchAll(Assembly.GetExecutingAssembly());
        }

        [HarmonyPatch]
        private class BBBodyGraphicApparelPatch
        {
            /// <summary>
            /// Set by Prepare and returned by TargetMethod, so it depends on Harmony calling
            /// Prepare first.
            /// </summary>
            private static MethodBase target;

            static bool Prepare()
            {
                Type detourType = null;
                // Scans every loaded assembly of every running mod; if several match the name, the
                // last one found wins.
                foreach (Assembly tmpAssembly in LoadedModManager.RunningMods.SelectMany((ModContentPack rm) => rm.assemblies.loadedAssemblies))
                {
                    if (tmpAssembly.GetName().Name == "GraphicApparelDetour")
                    {
                        detourType = tmpAssembly.GetType("GraphicApparelDetour.ApparelGraphicRecordGetter");
                    }
                }
                if (detourType != null)
                {
                    target = AccessTools.DeclaredMethod(detourType, "TryGetGraphicApparel");
                    if (target != null)
                    {
                        return true;
                    }
                }
                else
                {
                    // Without the detour assembly, the game's own ApparelGraphicRecordGetter
                    // method is patched instead.
                    target = AccessTools.DeclaredMethod(typeof(ApparelGraphicRecordGetter), "TryGetGraphicApparel");
                }
                return true;
            }

            static MethodBase TargetMethod()
            {
                return target;
            }

            [HarmonyPrefix]
            public static bool BBBody_ApparelPatch(ref Apparel apparel, ref BodyTypeDef bodyType, ref ApparelGraphicRecord rec, ref bool __result)
            {
                bool result = true;
                if (bodyType == BBBodyTypeSupportDefof.FemaleBB && !apparel.def.apparel.wornGraphicPath.NullOrEmpty())
                {
                    // For example, a worn path "Apparel/Shirt" becomes "Apparel/Shirt_FemaleBB".
                    string tmpPath = apparel.def.apparel.wornGraphicPath + "_" + bodyType.defName;
                    // The art counts as missing only when north, east and south are all absent;
                    // false keeps ContentFinder from reporting the failed lookups.
                    if (ContentFinder<Texture2D>.Get(tmpPath + "_north", false) == null && ContentFinder<Texture2D>.Get(tmpPath + "_east", false) == null && ContentFinder<Texture2D>.Get(tmpPath + "_south", false) == null)
                    {
                        // Without FemaleBB art, non-overhead apparel is drawn with the "_Female"
                        // textures, while overhead apparel is left to the original method.
                        if (apparel.def.apparel.LastLayer != ApparelLayerDefOf.Overhead)
                        {
                            tmpPath = apparel.def.apparel.wornGraphicPath + "_Female";
                            // Uses the Cutout shader with the def's draw size and the item's
                            // colour.
                            Graphic graphic = GraphicDatabase.Get<Graphic_Multi>(tmpPath, ShaderDatabase.Cutout, apparel.def.graphicData.drawSize, apparel.DrawColor);
                            rec = new ApparelGraphicRecord(graphic, apparel);
                            result = false;
                            // Reports success to the caller, since the original that would
                            // normally set this is skipped.
                            __result = true;
                        }
                    }
                    else if (apparel.def.apparel.LastLayer == ApparelLayerDefOf.Overhead)
                    {
                        // With FemaleBB art present, only overhead apparel is built here from the
                        // FemaleBB path; other layers go to the original method.
                        Graphic graphic = GraphicDatabase.Get<Graphic_Multi>(tmpPath, ShaderDatabase.Cutout, apparel.def.graphicData.drawSize, apparel.DrawColor);
                        rec = new ApparelGraphicRecord(graphic, apparel);
                        result = false;
                        __result = true;
                    }
                }
                return result;
            }
        }

        [HarmonyPatch]
        private class BBBodyGraphicApparelZombiefiedPatch
        {
            private static MethodBase target;

            /// <summary>
            /// Returns false when Zombiefied or its method is absent, so Harmony skips this class
            /// entirely.
            /// </summary>
            static bool Prepare()
            {
                Type zombieGraphicSetType = null;
                foreach (Assembly tmpAssembly in LoadedModManager.RunningMods.SelectMany((ModContentPack rm) => rm.assemblies.loadedAssemblies))
                {
                    if (tmpAssembly.GetName().Name == "Zombiefied")
                    {
                        zombieGraphicSetType = tmpAssembly.GetType("Zombiefied.ZombieGraphicSet");
                    }
                }
                if (zombieGraphicSetType != null)
                {
                    target = AccessTools.DeclaredMethod(zombieGraphicSetType, "TryGetGraphicApparel");
                    if (target != null)
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
                return false;
            }

            static MethodBase TargetMethod()
            {
                return target;
            }

            [HarmonyPrefix]
            public static bool BBBody_ApparelZombiefiedPatch(ref Apparel apparel, ref BodyTypeDef bodyType, ref ApparelGraphicRecord rec, ref bool __result)
            {
                bool result = true;
                if (bodyType == BBBodyTypeSupportDefof.FemaleBB && !apparel.def.apparel.wornGraphicPath.NullOrEmpty())
                {
                    string tmpPath = apparel.def.apparel.wornGraphicPath + "_" + bodyType.defName;
                    if (ContentFinder<Texture2D>.Get(tmpPath + "_north", false) == null && ContentFinder<Texture2D>.Get(tmpPath + "_east", false) == null && ContentFinder<Texture2D>.Get(tmpPath + "_south", false) == null)
                    {
                        if (apparel.def.apparel.LastLayer != ApparelLayerDefOf.Overhead)
                        {
                            tmpPath = apparel.def.apparel.wornGraphicPath + "_Female";
                            Graphic graphic = GraphicDatabase.Get<Graphic_Multi>(tmpPath, ShaderDatabase.Cutout, apparel.def.graphicData.drawSize, apparel.DrawColor);
                            rec = new ApparelGraphicRecord(graphic, apparel);
                            result = false;
                            __result = true;
                        }
                    }
                    else if (apparel.def.apparel.LastLayer == ApparelLayerDefOf.Overhead)
                    {
                        Graphic graphic = GraphicDatabase.Get<Graphic_Multi>(tmpPath, ShaderDatabase.Cutout, apparel.def.graphicData.drawSize, apparel.DrawColor);
                        rec = new ApparelGraphicRecord(graphic, apparel);
                        result = false;
                        __result = true;
                    }
                }
                return result;
            }
        }

        [HarmonyPatch(typeof(PawnGenerator), "GenerateBodyType")]
        public static class AlienBBBodyTypePatch
        {
            /// <summary>
            /// Patches only when AlienRace is loaded, since the postfix uses its types.
            /// </summary>
            static bool Prepare()
            {
                foreach (Assembly tmpAssembly in LoadedModManager.RunningMods.SelectMany((ModContentPack rm) => rm.assemblies.loadedAssemblies))
                {
                    if (tmpAssembly.GetName().Name == "AlienRace")
                    {
                        return true;
                    }
                }
                return false;
            }
            [HarmonyPostfix]
            public static void AlienBBBodyType_Patch(ref Pawn pawn)
            {
                // Pawns not of an alien race give null, which leaves every flag false and makes
                // the rest of the method change nothing.
                AlienRace.ThingDef_AlienRace alien = pawn.def as AlienRace.ThingDef_AlienRace;
                bool hasFemaleBB = false;
                bool hasThin = false;
                bool hasFemale = false;
                bool hasMale = false;
                // Each flag records whether the race lists FemaleBB, Thin, Female or Male among
                // its body types.
                if (alien != null && !alien.alienRace.generalSettings.alienPartGenerator.alienbodytypes.NullOrEmpty())
                {
                    foreach (BodyTypeDef bodyTypeDef in alien.alienRace.generalSettings.alienPartGenerator.alienbodytypes)
                    {
                        if (bodyTypeDef == BBBodyTypeSupportDefof.FemaleBB)
                        {
                            hasFemaleBB = true;
                        }
                        else if (bodyTypeDef == BodyTypeDefOf.Thin)
                        {
                            hasThin = true;
                        }
                        else if (bodyTypeDef == BodyTypeDefOf.Female)
                        {
                            hasFemale = true;
                        }
                        else if (bodyTypeDef == BodyTypeDefOf.Male)
                        {
                            hasMale = true;
                        }
                    }
                }
                // A pawn with no adulthood backstory that received FemaleBB moves to Thin if the
                // race allows it, otherwise to Female or Male if that matches its gender; if none
                // apply, it keeps FemaleBB.
                if (pawn.story.adulthood == null && pawn.story.bodyType == BBBodyTypeSupportDefof.FemaleBB)
                {
                    if (hasThin)
                    {
                        pawn.story.bodyType = BodyTypeDefOf.Thin;
                    }
                    else if (hasFemale && pawn.gender == Gender.Female)
                    {
                        pawn.story.bodyType = BodyTypeDefOf.Female;
                    }
                    else if (hasMale && pawn.gender == Gender.Male)
                    {
                        pawn.story.bodyType = BodyTypeDefOf.Male;
                    }
                }
                // Only races that list FemaleBB get the chance rolls, and not a pawn that the step
                // above just moved off FemaleBB.
                else if (hasFemaleBB)
                {
                    if (pawn.gender == Gender.Female)
                    {
                        // At most one roll is made, for the pawn's current body type. For example,
                        // a Thin pawn with ThinToBBChance at 0.25 becomes FemaleBB on about one
                        // roll in four. Male pawns are never changed.
                        if (pawn.story.bodyType == BodyTypeDefOf.Female && Rand.Chance(BBbodyOption.FemaleToBBChance))
                        {
                            pawn.story.bodyType = BBBodyTypeSupportDefof.FemaleBB;
                        }
                        else if (pawn.story.bodyType == BodyTypeDefOf.Thin && Rand.Chance(BBbodyOption.ThinToBBChance))
                        {
                            pawn.story.bodyType = BBBodyTypeSupportDefof.FemaleBB;
                        }
                        else if (pawn.story.bodyType == BodyTypeDefOf.Fat && Rand.Chance(BBbodyOption.FatToBBChance))
                        {
                            pawn.story.bodyType = BBBodyTypeSupportDefof.FemaleBB;
                        }
                        else if (pawn.story.bodyType == BodyTypeDefOf.Hulk && Rand.Chance(BBbodyOption.HulkToBBChance))
                        {
                            pawn.story.bodyType = BBBodyTypeSupportDefof.FemaleBB;
                        }
                    }
                }
            }
        }
    }
}
