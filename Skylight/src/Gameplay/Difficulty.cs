/*
 * Names three difficulty levels; the title screen opens rankings at Normal.
 */
namespace Skylight.Gameplay
{
	enum Difficulty
	{
		Normal,
		Hard,
		Expert,
	}
}
