using System.Collections;
using DiskCardGame;

namespace Tests.Run
{
    /// <summary>
    /// Base of the run tests: also drops the data the program keeps in statics (loaded cards, the
    /// concept tree, the resource cache, key repeats), so a card in the tree is the same object as
    /// the loaded one and a key press is seen afresh.
    /// </summary>
    public abstract class RunTest : EngineTest
    {
        protected RunTest()
        {
            SetStatic(typeof(ScriptableObjectLoader<CardInfo>), "allData", null);
            SetStatic(typeof(ScriptableObjectLoader<AbilityInfo>), "allData", null);
            SetStatic(typeof(ConceptProgressionTree), "tree", null);
            ((IDictionary)typeof(ResourceBank).GetField("cache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // The key-repeat state is kept by frame number, which starts again with each test.
            foreach (string field in new[] { "repeatFrames", "repeatResults", "nextRepeatTimes" })
            {
                ((IDictionary)typeof(InputButtons).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            }
        }
    }
}
