/*
 * At Start, blocks the grid node at this piece's starting cell.
 */
namespace DiskCardGame
{
	public class ChessboardBlockerPiece : ChessboardPiece
	{
		private void Start()
		{
			ChessboardNavGrid.instance.zones[this.gridXPos, this.gridYPos].GetComponent<ChessboardMapNode>().BlockWithPiece(this);
		}
	}
}
