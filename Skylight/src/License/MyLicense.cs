using System.ComponentModel;

namespace Skylight.License
{
	/// <summary>
	/// アプリケーションで使用されるライセンスを表すクラスです。
	/// </summary>
	class MyLicense : System.ComponentModel.License
	{
		private string licenseKey = "";

		/// <summary>
		/// License コンポーネントによって付与されたライセンス キーを取得します。
		/// </summary>
		public override string LicenseKey
		{
			get { return licenseKey; }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MyLicense(byte[] hash)
		{
			//ハッシュから文字列に変換
			foreach (byte b in hash)
			{
				// Each byte becomes two lower-case hex digits, so a 20-byte SHA-1 gives a
				// 40-character key.
				licenseKey += b.ToString("x2");
			}
		}

		/// <summary>
		/// このクラスが使用する資源を破棄します。
		/// </summary>
		public override void Dispose()
		{
			//特に何もなし。
		}
	}
}
