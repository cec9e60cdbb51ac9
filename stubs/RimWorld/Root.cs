// Stand-in for the game RimWorld, which is not rebuilt: the host's part as a short program.
// RimWorld -mod=DIR ... -savedatafolder=DIR [settings X,Y ... | pawn ... | apparel ...] (see README)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using RimWorld;
using UnityEngine;

namespace Verse
{
    /// <summary>
    /// Sets the invariant culture, takes the last -savedatafolder option, loads Core and then each
    /// -mod folder, and runs the first argument without a leading dash. settings draws each
    /// settings window once per click and once without one, then writes; pawn generates pawns and
    /// counts them by body type; apparel calls a TryGetGraphicApparel by reflection; anything else
    /// prints running mods, DefOf bindings and Harmony-patched methods.
    /// </summary>
    public static class Root
    {
        public static void Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            GenFilePaths.SaveDataFolderPath = Option(args, "-savedatafolder=").LastOrDefault() ?? GenFilePaths.SaveDataFolderPath;
            LoadedModManager.LoadAllActiveMods(Option(args, "-mod=").Prepend(Path.Combine(AppContext.BaseDirectory, "Core")));
            string[] command = args.Where(a => !a.StartsWith('-')).ToArray();
            switch (command.FirstOrDefault())
            {
                case "settings":
                    Settings(command.Skip(1));
                    break;
                case "pawn":
                    Pawns(command);
                    break;
                case "apparel":
                    ApparelGraphic(command);
                    break;
                default:
                    PrintLoaded();
                    break;
            }
        }

        private static IEnumerable<string> Option(string[] args, string name) => args.Where(a => a.StartsWith(name)).Select(a => a.Substring(name.Length));

        private static void PrintLoaded()
        {
            foreach (ModContentPack mod in LoadedModManager.RunningMods)
            {
                Console.WriteLine("Running mod: " + mod.Name);
            }
            foreach (FieldInfo field in DefOfHelper.AllDefOfFields)
            {
                Console.WriteLine($"Bound {field.DeclaringType.Name}.{field.Name}: {(field.GetValue(null) as Def)?.defName}");
            }
            Assembly harmony = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "0Harmony");
            object patched = harmony?.GetType("HarmonyLib.Harmony").GetMethod("GetAllPatchedMethods").Invoke(null, null);
            foreach (MethodBase method in (IEnumerable<MethodBase>)patched ?? Enumerable.Empty<MethodBase>())
            {
                Console.WriteLine($"Patched: {method.DeclaringType.FullName}.{method.Name}");
            }
        }

        // Each click "X,Y" lands at that point of the window; closing the window writes the settings.
        private static void Settings(IEnumerable<string> clicks)
        {
            Rect window = new Rect(0f, 40f, 900f, 540f);
            foreach (Mod mod in LoadedModManager.ModHandles.Where(m => !m.SettingsCategory().NullOrEmpty()))
            {
                Console.WriteLine("Settings: " + mod.SettingsCategory());
                foreach (string click in clicks.Append(null))
                {
                    float[] xy = click?.Split(',').Select(float.Parse).ToArray();
                    Widgets.click = xy == null ? null : new Vector2(xy[0], xy[1]);
                    Console.WriteLine("-- frame" + (xy == null ? "" : ", click at " + click));
                    mod.DoSettingsWindowContents(window);
                }
                mod.WriteSettings();
            }
        }

        private static void Pawns(string[] command)
        {
            ThingDef race = (ThingDef)DirectXmlLoader.defs[command[1]];
            Gender gender = Enum.Parse<Gender>(command[2]);
            Backstory backstory = new Backstory { bodyTypeGlobal = (BodyTypeDef)DirectXmlLoader.defs[command[3]] };
            bool child = command.Contains("child");
            int count = command.Skip(4).Where(a => a != "child").Select(int.Parse).FirstOrDefault(1);
            IEnumerable<Pawn> pawns = Enumerable.Range(0, count).Select(i => PawnGenerator.GeneratePawn(race, gender, backstory, child ? null : backstory));
            foreach (IGrouping<string, Pawn> group in pawns.GroupBy(p => p.story.bodyType.defName))
            {
                Console.WriteLine(group.Key + ": " + group.Count());
            }
        }

        private static void ApparelGraphic(string[] command)
        {
            Type getter = command.Contains("zombie") ? GenTypes.GetTypeInAnyAssembly("Zombiefied.ZombieGraphicSet") : typeof(ApparelGraphicRecordGetter);
            object[] parameters = { new Apparel { def = (ThingDef)DirectXmlLoader.defs[command[2]] }, DirectXmlLoader.defs[command[1]], null };
            bool result = (bool)getter.GetMethod("TryGetGraphicApparel").Invoke(null, parameters);
            Graphic graphic = ((ApparelGraphicRecord)parameters[2]).graphic;
            Console.WriteLine($"{result} {graphic?.path} drawSize {graphic?.drawSize} color {graphic?.color}");
        }
    }
}
