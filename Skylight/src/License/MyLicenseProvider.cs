/*
 * Grants a license only when the SHA-1 hash of the Skylight.lic file in the personal folder
 * matches a stored hash, and returns a MyLicense built from that hash. Each failure path writes a
 * message to license-info.txt in the same folder and returns null. The exception is a hash
 * mismatch with allowExceptions set, which throws LicenseException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.ComponentModel;

namespace Skylight.License
{
	/// <summary>
	/// License コンポーネントがライセンスを付与する方法を表します。
	/// ここからライセンスを付与している。
	/// </summary>
	class MyLicenseProvider : LicenseProvider
	{
		private static readonly byte[] LicenseKeyHash = new byte[] { 
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
			0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 
			0x00, 0x00, 0x00, 0x00 
		};

		/// <summary>
		/// 指定した LicenseContext、型、ライセンス管理されているオブジェクトのインスタンス、
		/// およびライセンス例外が発生するかどうかの値を使用して、ライセンスを取得します。
		/// </summary>
		/// <param name="context">追加情報を取得するための LicenseContext です。</param>
		/// <param name="type">要求されたライセンスのライセンス クラスの型です。</param>
		/// <param name="instance">ライセンスが要求された場合のインスタンスです。</param>
		/// <param name="allowExceptions">例外が発生するかどうかを確認する Boolean です。true の場合、例外が発生します</param>
		public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			//ライセンス鍵ファイルを読み込む。
			string licensedPath = System.IO.Path.Combine(SkylightGame.GetPersonalFolderPath(), "license-info.txt");
			byte[] licenseBytes = null;
			try
			{
				string licensePath = System.IO.Path.Combine(SkylightGame.GetPersonalFolderPath(), "Skylight.lic");
				licenseBytes = System.IO.File.ReadAllBytes(licensePath);
			}
			catch
			{
				File.WriteAllText(licensedPath,"ライセンスキーファイルが存在しないため、体験版として起動します。");
				return null;
			}
			
			string errorMessage = "ライセンスキーが不正です";

			//ライセンスキーをチェックする。
			try
			{
				//ライセンス鍵ファイルの SHA1 値を得る。
				SHA1Managed sha = new SHA1Managed();
				byte[] hash = sha.ComputeHash(licenseBytes);
				//ハッシュの値が決まったハッシュと等しいかチェックする。
				if (LicenseKeyHash.Length == hash.Length)
				{
					// A mismatch breaks out early. Only reaching the last index with every byte
					// equal returns a license.
					for (int i = 0; i < LicenseKeyHash.Length; i++)
					{
						if (LicenseKeyHash[i] != hash[i])
						{
							break;
						}
						if (i == LicenseKeyHash.Length - 1)
						{
							//ライセンスオブジェクトを作って返す。
							return new MyLicense(hash);
						}
					}
				}

				//以下例外時。
				File.WriteAllText(licensedPath, errorMessage);
				if (allowExceptions)
				{
					// The thrown exception is caught just below, where the message is rewritten
					// with ":1" and the exception is rethrown.
					throw new LicenseException(type, instance, errorMessage);
				}
			}
			catch (LicenseException)
			{
				File.WriteAllText(licensedPath, errorMessage+":1");
				throw;
			}
			catch
			{
				// Any other failure while hashing is logged with ":2" and returns null.
				File.WriteAllText(licensedPath, errorMessage + ":2");
				return null;
			}

			return null;
		}
	}
}
