/*
 * Base for the game's screens. Initialize takes the shared InputManager from the game services and
 * gives each screen its own ArchiveContentManager over the global archive. Subclasses set its
 * RootDirectory and load from it in LoadContent, and UnloadContent releases that content before
 * the base class runs.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Valnebex.Xna.Toolkit.Archive;
using Valnebex.Xna.Toolkit.Components;
using Skylight.UI;

namespace Skylight.Screens
{
	/// <summary>
	/// Skylight にあわせた <see cref="Valnebex.Xna.Toolkit.Components.GameScreen" /> の拡張です。
	/// </summary>
	internal abstract class MyGameScreen : GameScreen
	{
		/// <summary>
		/// アクセスするコンテンツ管理クラスを取得します。
		/// </summary>
		protected ContentManager Content { get; private set; }

		/// <summary>
		/// アクセスする <see cref="Skylight.SkylightGame" /> のインスタンスを取得します。
		/// </summary>
		public new SkylightGame Game { get { return this.ScreenManager.Game as SkylightGame; } }

		/// <summary>
		/// アクセスする <see cref="Skylight.UI.InputManager" /> のインスタンスを取得します。
		/// </summary>
		public InputManager Input { get; private set; }

		protected override void Initialize()
		{
			this.Input = this.Game.Services.GetService(typeof(InputManager)) as InputManager;
			// Screens cannot work without input, so a missing InputManager service stops
			// initialisation here.
			if (this.Input == null) throw new InvalidOperationException("InputManager が登録されていません。");
			this.Content = new ArchiveContentManager(this.Game.Services, GlobalContentManager.Archive);
			base.Initialize();
		}

		protected override void UnloadContent()
		{
			this.Content.Unload();
			base.UnloadContent();
		}
	}
}
