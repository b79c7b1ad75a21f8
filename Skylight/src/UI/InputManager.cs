using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Components;

namespace Skylight.UI
{
	/// <summary>
	/// スクリーン間でコンポーネントを共有するためのクラスです。
	/// </summary>
	internal class InputManager : GameComponent
	{
		/// <summary>
		/// <see cref="Valnebex.Xna.Toolkit.Components.IMouseService" /> のインスタンスを取得または設定します。
		/// </summary>
		public IMouseService Mouse { get; set; }

		/// <summary>
		/// <see cref="Valnebex.Xna.Toolkit.Components.IKeyboardService" /> のインスタンスを取得または設定します。
		/// </summary>
		public IKeyboardService Keyboard { get; set; }

		/// <summary>
		/// 入力デバイス (マウス) のポインタ位置を取得します。
		/// </summary>
		public Point Pointer { get { return new Point(this.Mouse.X, this.Mouse.Y); } }

		/// <summary>
		/// 入力デバイス (マウス) の移動したX座標を取得します。
		/// </summary>
		public int DeltaX { get { return this.Mouse.DeltaX; } }
		
		/// <summary>
		/// 入力デバイス (マウス) の移動したY座標を取得します。
		/// </summary>
		public int DeltaY { get { return this.Mouse.DeltaY; } }

		/// <summary>
		/// 入力デバイス (マウス) の左ボタンを取得します。
		/// </summary>
		public MouseButtonState LeftButton { get { return this.Mouse.LeftButton; } }

		/// <summary>
		/// 入力デバイス (マウス) の右ボタンを取得します。
		/// </summary>
		public MouseButtonState RightButton { get { return this.Mouse.RightButton; } }

		/// <summary>
		/// 入力デバイス (マウス) の中ボタンを取得します。
		/// </summary>
		public MouseButtonState MiddleButton { get { return this.Mouse.MiddleButton; } }

		/// <summary>
		/// プレイヤーが決定ボタンを押したかどうかを取得します。
		/// </summary>
		public bool IsPushAnyButton
		{
			get
			{
				// The mouse uses the edge state NewPressed while the keys use IsNewPressed, so all
				// three fire once per push.
				return this.Mouse.LeftButton == MouseButtonState.NewPressed ||
					Keyboard.IsNewPressed(Keys.Space) || Keyboard.IsNewPressed(Keys.Enter);
			}
		}

		/// <summary>
		/// プレイヤーが右回転ボタンを押したかどうかを取得します。
		/// </summary>
		public bool BlockNextRotation { get { return this.Mouse.IsScrollWheelDown || Keyboard.IsNewPressed(Keys.X); } }
		
		/// <summary>
		/// プレイヤーが左回転ボタンを押したかどうかを取得します。
		/// </summary>
		public bool BlockPreviousRotation { get { return this.Mouse.IsScrollWheelUp || Keyboard.IsNewPressed(Keys.Z); } }

		/// <summary>
		/// プレイヤーがポーズボタンを押したかどうかを取得します。
		/// </summary>
		public bool Pause { get { return this.Keyboard.IsNewPressed(Keys.Escape); } }

		/// <summary>
		/// プレイヤーがダッシュボタンを押しているかどうかを取得します。
		/// </summary>
		public bool PressDash { get { return this.Keyboard.IsPressed(Keys.Space) || this.Mouse.MiddleButton == MouseButtonState.Pressed; } }

		/// <summary>
		/// プレイヤーがダッシュボタンを押したかどうかを取得します。
		/// </summary>
		public bool TriggerDash { get { return this.Keyboard.IsNewPressed(Keys.Space) || this.Mouse.MiddleButton == MouseButtonState.NewPressed; } }

		/// <summary>
		/// <see cref="Skylight.UI.InputManager" /> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public InputManager(Microsoft.Xna.Framework.Game game)
			: base(game)
		{
			// Registering in the constructor lets screens find this service even before Initialize
			// runs.
			this.Game.Services.AddService(typeof(InputManager), this);
		}

		public override void Initialize()
		{
			// The mouse and keyboard services must already be registered when game components
			// initialize, or this throws.
			this.Mouse = base.Game.Services.GetService(typeof(IMouseService)) as IMouseService;
			if (this.Mouse == null) throw new InvalidOperationException("IMouseService が登録されていません。");
			this.Keyboard = base.Game.Services.GetService(typeof(IKeyboardService)) as IKeyboardService;
			if (this.Keyboard == null) throw new InvalidOperationException("IKeyboardService が登録されていません。");
			base.Initialize();
		}
	}
}
