/*
 * A conduit with no effect of its own beyond creating the circuit manager on resolve.
 */
namespace DiskCardGame;

public class ConduitNull : Conduit
{
	public override Ability Ability => Ability.ConduitNull;
}
