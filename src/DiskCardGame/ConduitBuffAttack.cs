/*
 * A conduit whose behaviour here is only the inherited creation of the circuit manager on resolve.
 */
namespace DiskCardGame;

public class ConduitBuffAttack : Conduit
{
	public override Ability Ability => Ability.ConduitBuffAttack;
}
