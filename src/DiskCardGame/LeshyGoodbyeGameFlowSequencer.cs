/*
 * Special map flow that loads the predefined "LeshyGoodbyeNodes" map and starts its first node
 * immediately.
 */
namespace DiskCardGame;

public class LeshyGoodbyeGameFlowSequencer : SpecialGameFlowSequencer
{
	public override bool StartFirstNodeImmediately => true;

	public override PredefinedNodes GetPredefinedMapNodes()
	{
		return LoadMapNodes("LeshyGoodbyeNodes");
	}
}
