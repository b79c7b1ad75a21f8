namespace Skylight.Gameplay
{
	// ブロックの回転について
	enum BlockRotation : int
	{
		Rotation0 = 0,		// 回転なし
		Rotation90 = 1,		// 時計周りに 90°
		Rotation180 = 2,	// 時計周りに 180°  
		Rotation270 = 3,	// 時計周りに 270°
	}
}
