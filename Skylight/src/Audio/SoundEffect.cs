/*
 * Names the sound effects; blank lines only group members, and values still number consecutively
 * from zero.
 */
namespace Skylight.Audio
{
	enum SoundEffect
	{
		PointerOn,
		Decide,

		GrabBlock,
		PutBlock,
		RollBlock,

		LevelUp,
		Pause,

		Dead,
		Dead2,
		Coin,
		OneUp,

		Egg,
		Type,
		FadeOutBlock,

		HitMine,
		HitUfo,
		HitDosun,
		HitDosunBig,
		HitBall,
		HitBallBig,
		HitBird,
		HitDarkHole,
		HitBoss,
		BossHowling,

		Cursor,
	}
}
