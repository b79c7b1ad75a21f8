/*
 * Names four corner positions: upper and lower, each left and right.
 */
namespace Skylight.Gameplay
{
	enum BrokenBlockPiece
	{
		UpperLeft,
		UpperRight,
		LowerLeft,
		LowerRight,
	}
}
