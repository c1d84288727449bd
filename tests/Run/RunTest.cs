using System.Collections;
using DiskCardGame;

namespace Tests.Run
{
    /// <summary>
    /// Base of the run tests: also drops the data the program keeps in statics (loaded cards, the
    /// concept tree, the resource cache), so a card in the tree is the same object as the loaded one.
    /// </summary>
    public abstract class RunTest : EngineTest
    {
        protected RunTest()
        {
            SetStatic(typeof(ScriptableObjectLoader<CardInfo>), "allData", null);
            SetStatic(typeof(ScriptableObjectLoader<AbilityInfo>), "allData", null);
            SetStatic(typeof(ConceptProgressionTree), "tree", null);
            ((IDictionary)typeof(ResourceBank).GetField("cache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        }
    }
}
