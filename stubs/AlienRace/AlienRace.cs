// Stand-in for the AlienRace mod: only the race def fields that the BB mod reads.
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace AlienRace
{
    public class ThingDef_AlienRace : ThingDef
    {
        public AlienSettings alienRace = new AlienSettings();

        public class AlienSettings
        {
            public GeneralSettings generalSettings = new GeneralSettings();
        }
    }

    public class GeneralSettings
    {
        public AlienPartGenerator alienPartGenerator = new AlienPartGenerator();
    }

    public class AlienPartGenerator
    {
        public List<BodyTypeDef> alienbodytypes = new List<BodyTypeDef>();
    }
}
