using System.Collections;
using System.Reflection;
using DiskCardGame;

namespace Tests.Start
{
    /// <summary>
    /// Base of the save, localization, utility, finale, debug and platform tests: also drops what
    /// the program keeps in statics between scenes (options, translations, cached resources, the
    /// achievement handler, the corrupted-save flag), as a fresh start of the program would.
    /// </summary>
    public abstract class FreshStateTest : EngineTest
    {
        protected FreshStateTest()
        {
            DropStatics();
        }

        /// <summary>
        /// Also on the way out, so a language or option set here does not reach other tests.
        /// </summary>
        public override void Dispose()
        {
            DropStatics();
            base.Dispose();
        }

        private static void DropStatics()
        {
            SetStatic(typeof(GameOptions), "optionsData", null);
            Localization.Translations.Clear();
            SetStatic(typeof(SaveManager), "loadedCorruptedSaveScene", false);
            SetStatic(typeof(AchievementManager), "platformHandler", null);
            SetStatic(typeof(ScriptableObjectLoader<CardInfo>), "allData", null);
            SetStatic(typeof(ScriptableObjectLoader<AbilityInfo>), "allData", null);
            SetStatic(typeof(ConceptProgressionTree), "tree", null);
            ((IDictionary)typeof(ResourceBank).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        /// <summary>
        /// Calls an engine message that only a renderer sends (OnWillRenderObject, OnGUI), as the
        /// engine does when it draws the object.
        /// </summary>
        protected static void SendRenderMessage(object component, string message)
        {
            component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(component, null);
        }
    }
}
