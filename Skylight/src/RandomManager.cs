using System;

namespace Skylight
{
	/// <summary>
	/// ゲーム全体の乱数を管理します。
	/// </summary>
	internal static class RandomManager
	{
		/// <summary>
		/// ゲーム全体で使用する <see cref="System.Random" /> を取得します。
		/// </summary>
		public static Random Random { get; private set; }

		static RandomManager()
		{
			// A single time-seeded instance is shared, so stage placement is not reproducible
			// between runs.
			Random = new Random();
		}
	}
}
