using System.Collections;
using DiskCardGame;

namespace Tests.Run
{
    /// <summary>
    /// Base of the run tests: also drops the key-repeat state, which is kept by frame number and
    /// so must be seen afresh in each test.
    /// </summary>
    public abstract class RunTest : EngineTest
    {
        protected RunTest()
        {
            foreach (string field in new[] { "repeatFrames", "repeatResults", "nextRepeatTimes" })
            {
                ((IDictionary)typeof(InputButtons).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            }
        }
    }
}
