/*
 * Holds four static chances, each from 0 to 1, that a generated female pawn's body type is swapped
 * to FemaleBB. It saves and loads them through Scribe, and draws a settings window with one slider
 * per chance and a button that restores the defaults. Because the fields are static, the instance
 * the mod constructor loads only serves as the save/load handle. Pawn generation reads the values
 * through the read-only properties.
 */
using Verse;
using RimWorld;
using UnityEngine;

namespace BBBodySupport
{
    public class BBbodyOption : ModSettings
    {
        /// <summary>
        /// Chance for pawns generated with the Female body type; the default of 1 switches every
        /// such pawn on a supporting race.
        /// </summary>
        private static float femaleToBBChance = 1;

        /// <summary>
        /// This and the next two default to 0, so Thin, Hulk and Fat pawns are left alone until the
        /// player raises them.
        /// </summary>
        private static float thinToBBChance = 0;

        private static float hulkToBBChance = 0;

        private static float fatToBBChance = 0;

        /// <summary>
        /// Holds the Default button's result for the current frame only; it is read right after
        /// being set.
        /// </summary>
        private static bool reset = false;

        public static float FemaleToBBChance => femaleToBBChance;

        public static float ThinToBBChance => thinToBBChance;

        public static float HulkToBBChance => hulkToBBChance;

        public static float FatToBBChance => fatToBBChance;

        public override void ExposeData()
        {
            // Scribe용 세팅. 안 하면 세팅값이 저장이 안된다.
            base.ExposeData();
            // These defaults must match the field initializers and the reset branch, or first load
            // and reset give different values. The final true writes the value even when it equals
            // the default, and renaming a key stops old saves from loading.
            Scribe_Values.Look<float>(ref BBbodyOption.femaleToBBChance, "FemaleToBBChance", 1, true);
            Scribe_Values.Look<float>(ref BBbodyOption.thinToBBChance, "ThinToBBChance", 0.0f, true);
            Scribe_Values.Look<float>(ref BBbodyOption.hulkToBBChance, "HulkToBBChance", 0.0f, true);
            Scribe_Values.Look<float>(ref BBbodyOption.fatToBBChance, "FatToBBChance", 0.0f, true);
        }

        public BBbodyOption()
        {
        }

        /// <summary>
        /// Places a widget at y = rowHeight × row, with x 0 and three fifths of the window width;
        /// with 28-pixel rows, row 4 starts at y = 112. Callers use even rows, which leaves a blank
        /// row between widgets.
        /// </summary>
        private static Rect GetRectPosition(Rect rect, float rowHeight, int row)
        {
            return new Rect
            {
                x = 0.0f,
                y = rowHeight * row,
                width = rect.width / 5.0f * 3.0f,
                height = rowHeight
            };
        }

        private static Vector2 scrollPosition = Vector2.zero;

        public static void DoSettingsWindowContents(Rect rect)
        {
            float rowHeight = 28f;
            Widgets.BeginScrollView(rect, ref BBbodyOption.scrollPosition, rect, true);
            Widgets.Label(BBbodyOption.GetRectPosition(rect, rowHeight, 2), "Set chance to spawn FemaleBB bodied Female Pawn");
            // The slider's return is written straight back each frame and rounded to steps of
            // 0.01. The label shows the current value × 100 and is built before being passed to
            // Translate.
            BBbodyOption.femaleToBBChance = Widgets.HorizontalSlider(BBbodyOption.GetRectPosition(rect, rowHeight, 4), BBbodyOption.FemaleToBBChance, 0.0f, 1f, false, Translator.Translate("Chance to spawn FemaleBB instead of Female body type " + BBbodyOption.FemaleToBBChance * 100f), "0%", "100%", 0.01f);
            BBbodyOption.thinToBBChance = Widgets.HorizontalSlider(BBbodyOption.GetRectPosition(rect, rowHeight, 6), BBbodyOption.ThinToBBChance, 0.0f, 1f, false, Translator.Translate("Chance to spawn FemaleBB instead of Thin body type " + BBbodyOption.ThinToBBChance * 100f), "0%", "100%", 0.01f);
            BBbodyOption.hulkToBBChance = Widgets.HorizontalSlider(BBbodyOption.GetRectPosition(rect, rowHeight, 8), BBbodyOption.HulkToBBChance, 0.0f, 1f, false, Translator.Translate("Chance to spawn FemaleBB instead of Hulk body type " + BBbodyOption.HulkToBBChance * 100f), "0%", "100%", 0.01f);
            BBbodyOption.fatToBBChance = Widgets.HorizontalSlider(BBbodyOption.GetRectPosition(rect, rowHeight, 10), BBbodyOption.FatToBBChance, 0.0f, 1f, false, Translator.Translate("Chance to spawn FemaleBB instead of Fat body type " + BBbodyOption.FatToBBChance * 100f), "0%", "100%", 0.01f);
            Widgets.Label(BBbodyOption.GetRectPosition(rect, rowHeight, 12), "Only works on FemaleBB patched Race");
            Widgets.Label(BBbodyOption.GetRectPosition(rect, rowHeight, 14), "If pawn is made to spawn as FemaleBB, this option doesn't work");
            // ButtonText is true only on the frame of the click, so the reset below runs once per
            // click.
            BBbodyOption.reset = Widgets.ButtonText(BBbodyOption.GetRectPosition(rect, rowHeight, 16), "Default", true, false, true);
            if (BBbodyOption.reset)
            {
                BBbodyOption.femaleToBBChance = 1;
                BBbodyOption.thinToBBChance = 0;
                BBbodyOption.hulkToBBChance = 0;
                BBbodyOption.fatToBBChance = 0;
            }
            Widgets.EndScrollView();
        }
    }
}
