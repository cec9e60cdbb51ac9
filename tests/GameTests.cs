// Starts the game stand-in as a player does, with this mod and input mods that the tests write,
// and reads what it prints.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Each test runs the built RimWorld.dll through dotnet as its own process, with -mod options and a
/// save-data folder for this test instance, asserts a zero exit code, and checks what it prints.
/// Input mods are written to temporary folders as an About.xml, one Defs file and empty .png files
/// standing for textures. Runs within one test share saveData, so a Settings or Pawns run sees the
/// settings that an earlier Settings run wrote on close.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Three folders above the test binary's folder; the mod itself and the stubs folders are found
    /// from here.
    /// </summary>
    private static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../.."));
    private static readonly string Mod = "-mod=" + Root;
    private static readonly string AlienRace = "-mod=" + Path.Combine(Root, "stubs/AlienRace");
    /// <summary>
    /// xUnit builds a new instance for every test method, so each test starts with its own empty
    /// save-data folder and no settings from other tests.
    /// </summary>
    private readonly string saveData = Directory.CreateTempSubdirectory().FullName;

    private string Run(params string[] args)
    {
        // The save-data option goes last, and the host takes the last one it finds, so every run
        // of this instance reads and writes settings in saveData.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", args.Prepend(Path.Combine(AppContext.BaseDirectory, "RimWorld.dll")).Append("-savedatafolder=" + saveData)) { RedirectStandardOutput = true };
        using Process game = Process.Start(start);
        // Output is read to the end before waiting, so the child cannot stall on a full output
        // pipe.
        string output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        Assert.Equal(0, game.ExitCode);
        return output;
    }

    private string Settings(params string[] clicks)
    {
        string output = Run(clicks.Prepend("settings").Prepend(Mod).ToArray());
        Assert.StartsWith("Settings: BB Body Support", output);
        // Keeps only from the last frame on, the one drawn with no click after every click, so it
        // shows the values as they stand when the settings are written.
        return output.Substring(output.LastIndexOf("-- frame"));
    }

    private static string InputMod(string defs, params string[] textures)
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(dir, "About"));
        File.WriteAllText(Path.Combine(dir, "About/About.xml"), "<ModMetaData><name>Inputs</name></ModMetaData>");
        Directory.CreateDirectory(Path.Combine(dir, "Defs"));
        File.WriteAllText(Path.Combine(dir, "Defs/Inputs.xml"), "<Defs>" + defs + "</Defs>");
        foreach (string texture in textures)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, "Textures", texture)));
            // Empty files are enough, because the host's ContentFinder only checks that the file
            // exists.
            File.WriteAllBytes(Path.Combine(dir, "Textures", texture + ".png"), Array.Empty<byte>());
        }
        return "-mod=" + dir;
    }

    /// <summary>
    /// The element name picks the class by its full name, and each body type in the list must be
    /// the defName of a loaded def.
    /// </summary>
    private static string Race(string name, params string[] bodyTypes) =>
        $"<AlienRace.ThingDef_AlienRace><defName>{name}</defName><alienRace><generalSettings><alienPartGenerator><alienbodytypes>{string.Concat(bodyTypes.Select(b => $"<li>{b}</li>"))}</alienbodytypes></alienPartGenerator></generalSettings></alienRace></AlienRace.ThingDef_AlienRace>";

    /// <summary>
    /// BBRace lists both FemaleBB and Thin, NoThinRace lists FemaleBB without Thin, and PlainRace
    /// lacks FemaleBB.
    /// </summary>
    private static readonly string Races = InputMod(Race("BBRace", "Female", "Thin", "FemaleBB", "Male") + Race("NoThinRace", "Female", "FemaleBB") + Race("PlainRace", "Female", "Thin"));

    /// <summary>
    /// The pawn arguments are race, gender, the backstory's body type, an optional child flag and a
    /// count, which defaults to 1.
    /// </summary>
    private string Pawns(params string[] args) => Run(new[] { AlienRace, Mod, Races, "pawn" }.Concat(args).ToArray()).Trim();

    [Fact]
    public void StartLoadsTheModBindsFemaleBBAndPatchesTheGamesApparelGraphics()
    {
        string output = Run(Mod);
        Assert.Contains("Running mod: BB Body Support", output);
        Assert.Contains("Bound BBBodyTypeSupportDefof.FemaleBB: FemaleBB", output);
        Assert.Contains("Patched: RimWorld.ApparelGraphicRecordGetter.TryGetGraphicApparel", output);
        // With only this mod loaded, neither GenerateBodyType nor any Zombiefied method may appear
        // among the patched methods.
        Assert.DoesNotContain("GenerateBodyType", output);
        Assert.DoesNotContain("Zombiefied", output);
    }

    [Fact]
    public void SettingsTakeSliderClicksSaveOnCloseAndResetToDefault()
    {
        string changed = Settings("270,160", "405,270");
        // A slider prints its label, then the left label, the value and the right label, so this
        // line means the Female slider holds 0.5.
        Assert.Contains("Female body type 50 [0% 0.5 100%]", changed);
        Assert.Contains("Hulk body type 75 [0% 0.75 100%]", changed);
        // A fresh run with another click prints the same last frame, so the values written on
        // close were read back and that click left them unchanged.
        Assert.Equal(changed, Settings("800,160"));
        string reset = Settings("100,500");
        Assert.Contains("Female body type 100 [0% 1 100%]", reset);
        Assert.Contains("Hulk body type 0 [0% 0 100%]", reset);
    }

    [Fact]
    public void AlienFemalesRollFemaleBBAtTheChancesSet()
    {
        // A count of 20 under a single body type passes only if every generated pawn got that body
        // type; after the click, Thin-backstory females come out FemaleBB as well.
        Assert.Equal("FemaleBB: 20", Pawns("BBRace", "Female", "Female", "20"));
        Assert.Equal("Thin: 20", Pawns("BBRace", "Female", "Thin", "20"));
        Settings("539,220");
        Assert.Equal("FemaleBB: 20", Pawns("BBRace", "Female", "Thin", "20"));
    }

    [Fact]
    public void FemaleBBChildrenMoveToThinElseFemale()
    {
        // With the child flag the adulthood backstory is null, so the childhood body type FemaleBB
        // is the one that gets replaced: by Thin when the race lists it, otherwise by Female.
        Assert.Equal("Thin: 5", Pawns("BBRace", "Female", "FemaleBB", "child", "5"));
        Assert.Equal("Female: 5", Pawns("NoThinRace", "Female", "FemaleBB", "child", "5"));
        Assert.Equal("FemaleBB: 5", Pawns("NoThinRace", "Female", "FemaleBB", "5"));
    }

    [Fact]
    public void MalesOtherRacesAndAGameWithoutAlienRaceStayAsChosen()
    {
        Assert.Equal("Male: 20", Pawns("BBRace", "Male", "Male", "20"));
        Assert.Equal("Female: 20", Pawns("PlainRace", "Female", "Female", "20"));
        Assert.Equal("Female: 20", Pawns("Human", "Female", "Female", "20"));
        // The last run loads neither AlienRace nor the input races.
        Assert.Equal("Female: 20", Run(Mod, "pawn", "Human", "Female", "Female", "20").Trim());
    }

    /// <summary>
    /// drawSize and color are read as value types, one number per field in order, and the layer
    /// name must be the defName of a loaded ApparelLayerDef.
    /// </summary>
    private static string Apparel(string name, string layer) =>
        $"<ThingDef><defName>{name}</defName><graphicData><drawSize>(1.2, 1.2)</drawSize><color>(0.5, 0.25, 1, 1)</color></graphicData><apparel><wornGraphicPath>Apparel/{name}</wornGraphicPath><layers><li>{layer}</li></layers></apparel></ThingDef>";

    /// <summary>
    /// Only ShirtBB and HatBB get a FemaleBB texture, so Shirt and Hat have no art of their own for
    /// that body type.
    /// </summary>
    private static readonly string Apparels = InputMod(Apparel("Shirt", "OnSkin") + Apparel("ShirtBB", "OnSkin") + Apparel("Hat", "Overhead") + Apparel("HatBB", "Overhead"), "Apparel/ShirtBB_FemaleBB_south", "Apparel/HatBB_FemaleBB_south");

    [Theory]
    [InlineData("RimWorld.ApparelGraphicRecordGetter", "", "")]
    [InlineData("GraphicApparelDetour.ApparelGraphicRecordGetter", "stubs/GraphicApparelDetour", "")]
    [InlineData("Zombiefied.ZombieGraphicSet", "stubs/Zombiefied", "zombie")]
    public void FemaleBBApparelDrawsFemaleArtWithoutItsOwn(string patched, string otherMod, string zombie)
    {
        // The optional other mod comes first, then this mod, then the apparel inputs.
        string[] mods = new[] { otherMod }.Where(m => m != "").Select(m => "-mod=" + Path.Combine(Root, m)).Append(Mod).Append(Apparels).ToArray();
        string Graphic(string bodyType, string apparel) => Run(mods.Concat(new[] { "apparel", bodyType, apparel, zombie }).ToArray()).Trim();
        // A plain start must list the expected getter as patched: the game's own, the
        // GraphicApparelDetour copy, or Zombiefied's.
        Assert.Contains($"Patched: {patched}.TryGetGraphicApparel", Run(mods));
        // Shirt has no FemaleBB art, so it draws the Female path and keeps the def's draw size and
        // colour.
        Assert.Equal("True Apparel/Shirt_Female drawSize (1.2, 1.2) color RGBA(0.5, 0.25, 1, 1)", Graphic("FemaleBB", "Shirt"));
        Assert.StartsWith("True Apparel/Hat drawSize", Graphic("FemaleBB", "Hat"));
        Assert.StartsWith("True Apparel/HatBB_FemaleBB drawSize", Graphic("FemaleBB", "HatBB"));
        Assert.StartsWith("True Apparel/ShirtBB_FemaleBB drawSize", Graphic("FemaleBB", "ShirtBB"));
        // A Thin pawn gets the plain overhead path for HatBB, unlike the FemaleBB pawn above,
        // which gets the HatBB_FemaleBB path.
        Assert.StartsWith("True Apparel/HatBB drawSize", Graphic("Thin", "HatBB"));
    }
}
