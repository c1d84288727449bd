using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Explore
{
    public class Dbg : RunTest
    {
        private readonly ITestOutputHelper o;
        public Dbg(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void D()
        {
            Cabin c = Cabin.Build();
            ProgressionData.SetMechanicLearned(MechanicsConcept.FirstPersonNavigation);
            bool ok = EngineHost.RunUntil(() => c.Scene.Map.FullyUnrolled && !c.Scene.Flow.Transitioning, 1200);
            o.WriteLine("map " + ok + " state " + c.Scene.Flow.CurrentGameState + " view " + ViewManager.Instance.CurrentView);
            Input.TapKey(KeyCode.DownArrow);
            ok = EngineHost.RunUntil(() => c.Scene.Flow.CurrentGameState == GameState.FirstPerson3D && !c.Scene.Flow.Transitioning, 1200);
            o.WriteLine("fp " + ok + " state " + c.Scene.Flow.CurrentGameState + " view " + ViewManager.Instance.CurrentView);
            foreach (var e in EngineHost.Errors) o.WriteLine(e.ToString());
        }
    }
}
