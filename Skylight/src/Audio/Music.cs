/*
 * Names the title track and seven stage tracks passed to the audio player.
 */
namespace Skylight.Audio
{
	enum Music
	{
		Title,
		Stage1,
		Stage2,
		Stage3,
		Stage4,
		Stage5,
		Stage6,
		Stage7,
	}
}
