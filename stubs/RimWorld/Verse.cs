// Stand-in for the game's Verse namespace: only the members that the mod and the stand-in mods call,
// and the host's part of loading mods, their defs and their settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    /// <summary>
    /// Loads mods from folders in a fixed order: each folder's About name and Assemblies DLLs, then
    /// every Defs XML file, which DirectXmlLoader turns into Def objects by reflection, then DefOf
    /// binding, one instance of each Mod subclass, and the static constructors of
    /// StaticConstructorOnStartup types. Settings are read on the first GetSettings call and
    /// written through Scribe, which sets the shared mode and current node that Scribe_Values.Look
    /// reads from or writes to. Widgets answer only the single click held in Widgets.click, shifted
    /// by the origin of the open scroll view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute
    {
    }

    public class Def
    {
        public string defName;
    }

    public class ThingDef : Def
    {
        public GraphicData graphicData = new GraphicData();
        public ApparelProperties apparel;
    }

    public class GraphicData
    {
        public Vector2 drawSize = new Vector2(1f, 1f);
        public Color color = Color.white;
    }

    public class Thing
    {
        public ThingDef def;
    }

    public enum Gender
    {
        None,
        Male,
        Female
    }

    public class Pawn : Thing
    {
        public Gender gender;
        public Pawn_StoryTracker story = new Pawn_StoryTracker();
    }

    public static class PawnGenerator
    {
        public static Pawn GeneratePawn(ThingDef race, Gender gender, Backstory childhood, Backstory adulthood)
        {
            Pawn pawn = new Pawn { def = race, gender = gender };
            pawn.story.childhood = childhood;
            pawn.story.adulthood = adulthood;
            GenerateBodyType(pawn);
            return pawn;
        }

        // The adulthood backstory's body type, else the childhood one's.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GenerateBodyType(Pawn pawn)
        {
            pawn.story.bodyType = (pawn.story.adulthood ?? pawn.story.childhood).bodyTypeGlobal;
        }
    }

    public static class Rand
    {
        public static bool Chance(float chance) => Random.Shared.NextDouble() < chance;
    }

    public static class GenText
    {
        public static bool NullOrEmpty(this string str) => string.IsNullOrEmpty(str);
    }

    public static class GenCollection
    {
        public static bool NullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
    }

    public static class Translator
    {
        // There are no translations: a key stands for itself.
        public static string Translate(this string key) => key;
    }

    public static class GenTypes
    {
        public static IEnumerable<Type> AllTypes => LoadedModManager.RunningMods.SelectMany(m => m.assemblies.loadedAssemblies).Prepend(typeof(Def).Assembly).Distinct().SelectMany(a => a.GetTypes());

        public static Type GetTypeInAnyAssembly(string name) => AllTypes.FirstOrDefault(t => t.FullName == name || t.FullName == "Verse." + name || t.FullName == "RimWorld." + name);
    }

    public static class GenFilePaths
    {
        public static string SaveDataFolderPath = "SaveData";

        public static string ConfigFolderPath => Path.Combine(SaveDataFolderPath, "Config");
    }

    public class ModAssemblyHandler
    {
        public List<Assembly> loadedAssemblies = new List<Assembly>();
    }

    public class ModContentPack
    {
        public readonly string RootDir;
        public readonly string Name;
        public ModAssemblyHandler assemblies = new ModAssemblyHandler();

        public ModContentPack(string rootDir)
        {
            RootDir = Path.TrimEndingDirectorySeparator(Path.GetFullPath(rootDir));
            Name = XElement.Load(Path.Combine(RootDir, "About", "About.xml")).Element("name").Value;
        }

        public string FolderName => Path.GetFileName(RootDir);

        public IEnumerable<string> FilesIn(string folder, string pattern) => Directory.Exists(Path.Combine(RootDir, folder)) ? Directory.GetFiles(Path.Combine(RootDir, folder), pattern, SearchOption.AllDirectories) : Enumerable.Empty<string>();
    }

    public static class LoadedModManager
    {
        public static List<ModContentPack> RunningMods = new List<ModContentPack>();
        public static List<Mod> ModHandles = new List<Mod>();

        // Assemblies, then defs, [DefOf] binding, each Mod subclass, and [StaticConstructorOnStartup].
        public static void LoadAllActiveMods(IEnumerable<string> folders)
        {
            foreach (string folder in folders)
            {
                ModContentPack mod = new ModContentPack(folder);
                mod.assemblies.loadedAssemblies.AddRange(mod.FilesIn("Assemblies", "*.dll").Select(Assembly.LoadFrom));
                RunningMods.Add(mod);
            }
            DirectXmlLoader.LoadAll(RunningMods.SelectMany(m => m.FilesIn("Defs", "*.xml")));
            DefOfHelper.RebindAllDefOfs();
            foreach (ModContentPack mod in RunningMods)
            {
                foreach (Type type in mod.assemblies.loadedAssemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsSubclassOf(typeof(Mod))))
                {
                    ModHandles.Add((Mod)Activator.CreateInstance(type, mod));
                }
            }
            foreach (Type type in GenTypes.AllTypes.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup))))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
        }
    }

    // Def XML: the element name is the class, children are fields, lists hold <li>, defs go by defName.
    public static class DirectXmlLoader
    {
        public static Dictionary<string, Def> defs = new Dictionary<string, Def>();

        public static void LoadAll(IEnumerable<string> files)
        {
            List<(Def def, XElement node)> read = new List<(Def def, XElement node)>();
            foreach (XElement node in files.SelectMany(f => XElement.Load(f).Elements()))
            {
                Def def = (Def)Activator.CreateInstance(GenTypes.GetTypeInAnyAssembly(node.Name.LocalName));
                def.defName = node.Element("defName").Value;
                defs[def.defName] = def;
                read.Add((def, node));
            }
            // Fields are filled once every def exists.
            foreach ((Def def, XElement node) in read)
            {
                Fill(def, node);
            }
        }

        private static void Fill(object obj, XElement node)
        {
            foreach (XElement child in node.Elements())
            {
                FieldInfo field = obj.GetType().GetField(child.Name.LocalName);
                field.SetValue(obj, Parse(child, field.FieldType));
            }
        }

        private static object Parse(XElement node, Type type)
        {
            if (type == typeof(string))
            {
                return node.Value;
            }
            if (typeof(Def).IsAssignableFrom(type))
            {
                // A reference to a defName that was never loaded throws here; the game logs a
                // cross-reference error instead.
                return defs[node.Value];
            }
            object obj = Activator.CreateInstance(type);
            if (obj is IList list)
            {
                foreach (XElement li in node.Elements("li"))
                {
                    list.Add(Parse(li, type.GetGenericArguments()[0]));
                }
            }
            else if (type.IsValueType)
            {
                // Vectors and colours are written "(1, 0.5)": one number a field, in order.
                string[] numbers = node.Value.Trim('(', ')').Split(',');
                FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
                for (int i = 0; i < numbers.Length; i++)
                {
                    fields[i].SetValue(obj, float.Parse(numbers[i], CultureInfo.InvariantCulture));
                }
            }
            else
            {
                Fill(obj, node);
            }
            return obj;
        }
    }

    public abstract class Mod
    {
        private ModSettings modSettings;

        public ModContentPack Content { get; }

        public Mod(ModContentPack content)
        {
            Content = content;
        }

        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings == null)
            {
                modSettings = new T { Mod = this };
                if (File.Exists(modSettings.FilePath))
                {
                    Scribe.Expose(LoadSaveMode.LoadingVars, XElement.Load(modSettings.FilePath), modSettings);
                }
            }
            return (T)modSettings;
        }

        public void WriteSettings()
        {
            modSettings?.Write();
        }

        public virtual string SettingsCategory() => "";

        public virtual void DoSettingsWindowContents(Rect inRect)
        {
        }
    }

    public abstract class ModSettings
    {
        public Mod Mod;

        public string FilePath => Path.Combine(GenFilePaths.ConfigFolderPath, $"Mod_{Mod.Content.FolderName}_{GetType().Name}.xml");

        public virtual void ExposeData()
        {
        }

        public void Write()
        {
            Directory.CreateDirectory(GenFilePaths.ConfigFolderPath);
            Scribe.Expose(LoadSaveMode.Saving, new XElement("ModSettings"), this).Save(FilePath);
        }
    }

    public enum LoadSaveMode
    {
        Inactive,
        Saving,
        LoadingVars
    }

    public static class Scribe
    {
        public static LoadSaveMode mode;
        public static XElement curNode;

        public static XElement Expose(LoadSaveMode newMode, XElement node, ModSettings settings)
        {
            mode = newMode;
            curNode = node;
            settings.ExposeData();
            mode = LoadSaveMode.Inactive;
            return node;
        }
    }

    public static class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default, bool forceSave = false)
        {
            if (Scribe.mode == LoadSaveMode.Saving && (forceSave || !Equals(value, defaultValue)))
            {
                Scribe.curNode.Add(new XElement(label, value));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                XElement node = Scribe.curNode.Element(label);
                value = node == null ? defaultValue : (T)Convert.ChangeType(node.Value, typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }

    // Each widget drawn prints a line; it takes the frame's click (a point of the window) in its rect.
    public static class Widgets
    {
        public static Vector2? click;
        private static Vector2 origin;

        private static Vector2? ClickIn(Rect rect)
        {
            Vector2? at = click.HasValue ? new Vector2(click.Value.x - origin.x, click.Value.y - origin.y) : null;
            return at.HasValue && rect.Contains(at.Value) ? at : null;
        }

        public static void Label(Rect rect, string label)
        {
            Console.WriteLine(label);
        }

        public static float HorizontalSlider(Rect rect, float value, float leftValue, float rightValue, bool middleAlignment = false, string label = null, string leftAlignedLabel = null, string rightAlignedLabel = null, float roundTo = -1f)
        {
            Vector2? at = ClickIn(rect);
            if (at.HasValue)
            {
                value = leftValue + (rightValue - leftValue) * (at.Value.x - rect.x) / rect.width;
                if (roundTo > 0f)
                {
                    value = (float)Math.Round(value / roundTo) * roundTo;
                }
            }
            Console.WriteLine($"{label} [{leftAlignedLabel} {value} {rightAlignedLabel}]");
            return value;
        }

        public static bool ButtonText(Rect rect, string label, bool drawBackground = true, bool doMouseoverSound = false, bool active = true)
        {
            Console.WriteLine("(" + label + ")");
            return active && ClickIn(rect).HasValue;
        }

        public static void BeginScrollView(Rect outRect, ref Vector2 scrollPosition, Rect viewRect, bool showScrollbars = true)
        {
            origin = new Vector2(outRect.x - scrollPosition.x, outRect.y - scrollPosition.y);
        }

        public static void EndScrollView()
        {
            origin = Vector2.zero;
        }
    }

    public class Graphic
    {
        public string path;
        public Vector2 drawSize;
        public Color color;
    }

    public class Graphic_Multi : Graphic
    {
    }

    public static class GraphicDatabase
    {
        /// <summary>
        /// Makes a new graphic on every call and ignores the shader; the game's GraphicDatabase
        /// keeps one shared graphic per set of arguments.
        /// </summary>
        public static T Get<T>(string path, Shader shader, Vector2 drawSize, Color color) where T : Graphic, new()
        {
            return new T { path = path, drawSize = drawSize, color = color };
        }
    }

    public static class ShaderDatabase
    {
        public static Shader Cutout = new Shader();
    }

    public static class ContentFinder<T> where T : class, new()
    {
        public static T Get(string itemPath, bool reportFailure = true)
        {
            // Only checks that some running mod has the .png under Textures and returns an empty
            // object; the game loads the texture itself and reports a failure as an error, not a
            // console line.
            if (LoadedModManager.RunningMods.Any(m => File.Exists(Path.Combine(m.RootDir, "Textures", itemPath + ".png"))))
            {
                return new T();
            }
            if (reportFailure)
            {
                Console.WriteLine("Could not load " + typeof(T).Name + " at " + itemPath);
            }
            return null;
        }
    }
}
