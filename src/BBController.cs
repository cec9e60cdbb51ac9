/*
 * Registers the mod with the game, loads the saved BBbodyOption values on construction, and passes
 * settings-window drawing to BBbodyOption's static method.
 */
using Verse;
using UnityEngine;
namespace BBBodySupport
{
    public class BBController : Mod
    {
        public BBController(ModContentPack content) : base(content)
        {
            GetSettings<BBbodyOption>();
        }

        public override string SettingsCategory()
        {
            return Translator.Translate("BB Body Support"); //이 모드의 설정 창에 표기될 이름이다.
        }
        public override void DoSettingsWindowContents(Rect inRect)
        {
            BBbodyOption.DoSettingsWindowContents(inRect); //세팅 창에 뭐가 들어갈지
        }
    }
}
