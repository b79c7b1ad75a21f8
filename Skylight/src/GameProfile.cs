/*
 * Keeps the music and sound-effect volumes and the ranking, and saves them to or loads them from
 * one file in the personal folder. Both volume setters clamp the value to 0–1 and pass it straight
 * to the AudioPlayer singleton, so loading or resetting also changes what the player hears. Save
 * writes the two volumes and then the ranking, and Load reads them back in that same order. The
 * bytes are written as Base64 text with each character XORed with a constant, followed by one
 * checksum byte. On any failure an ErrorMessageScreen is queued.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;
using Skylight.Audio;
using Skylight.Screens;

namespace Skylight
{
	/// <summary>
	/// ゲームのプロフィールを読み込んだり、ゲームの設定を保存したりします。
	/// </summary>
	internal class GameProfile
	{
		private readonly string FileName = Path.Combine(SkylightGame.GetPersonalFolderPath(), "savedata.sav");

		private float musicVolume = 1.0f;

		private float soundEffectVolume = 1.0f;

		/// <summary>
		/// BGM の音量を取得または設定します。
		/// </summary>
		public float MusicVolume
		{
			get { return this.musicVolume; }
			set
			{
				this.musicVolume = MathHelper.Clamp(value, 0.0f, 1.0f);
				Singleton<AudioPlayer>.Instance.SetMusicVolume(this.musicVolume);
			}
		}

		/// <summary>
		/// SE の音量を取得または設定します。
		/// </summary>
		public float SoundEffectVolume
		{
			get { return this.soundEffectVolume; }
			set
			{
				this.soundEffectVolume = MathHelper.Clamp(value, 0.0f, 1.0f);
				Singleton<AudioPlayer>.Instance.SetSoundEffectVolume(this.soundEffectVolume);
			}
		}

		/// <summary>
		/// プレイヤーのランキングを管理する <see cref="Skylight.RankingData" /> のインスタンスを取得します。
		/// </summary>
		public RankingData Ranking { get; private set; }

		internal GameProfile()
		{
			this.Ranking = new RankingData();
		}

		/// <summary>
		/// Goes through the property setters so the AudioPlayer also gets the default volumes.
		/// </summary>
		private void Reset()
		{
			this.MusicVolume = 1.0f;
			this.SoundEffectVolume = 1.0f;
			this.Ranking.Reset();
		}

		/// <summary>
		/// プロフィールを保存します。
		/// </summary>
		public bool Save()
		{
			try
			{
				using (var writer = new BinaryWriter(new MemoryStream()))
				{
					writer.Write(this.MusicVolume);
					writer.Write(this.SoundEffectVolume);
					this.Ranking.Write(writer);
					// The record is built in memory first, so the file is written with a single
					// call only after the ranking has been serialised.
					File.WriteAllBytes(this.FileName, Encrypt(((MemoryStream)writer.BaseStream).ToArray()));
				}

				return true;
			}
			catch { SkylightGame.Instance.ScreenManager.AddScreen(new ErrorMessageScreen(ErrorMessageType.SaveFailed)); }
			return false;
		}

		/// <summary>
		/// プロフィールを読み込みます。
		/// </summary>
		public bool Load()
		{
			try
			{
				string path = this.FileName;
				// A missing file is not an error: the defaults stay and Load returns true.
				if (File.Exists(path))
				{
					// If the checksum does not match, Decrypt returns null, so the MemoryStream
					// constructor throws and the catch below handles it like a damaged file.
					using (var reader = new BinaryReader(new MemoryStream(Decrypt(File.ReadAllBytes(path)))))
					{
						this.MusicVolume = reader.ReadSingle();
						this.SoundEffectVolume = reader.ReadSingle();
						this.Ranking.Read(reader);
					}
				}

				return true;
			}
			catch { SkylightGame.Instance.ScreenManager.AddScreen(new ErrorMessageScreen(ErrorMessageType.SaveDataDamaged)); }
			// Reached only on failure; it also undoes any volume that was read before the
			// exception.
			this.Reset();
			return false;
		}

		private static byte[] Encrypt(byte[] input)
		{
			byte checksum = Checksum(input);
			string str = Convert.ToBase64String(input, Base64FormattingOptions.None);
			
			char[] charArray = str.ToCharArray();
			byte[] data = new byte[charArray.Length + 1];
			for (int i = 0; i < charArray.Length; i++)
			{
				data[i] = (byte)charArray[i];
				data[i] ^= 0xA8;
			}
			data[data.Length - 1] = checksum;

			return data;
		}

		private static byte[] Decrypt(byte[] input)
		{
			// The last input byte is the checksum, so it is left out here. An empty file makes
			// this length -1 and throws, which Load catches.
			char[] chars = new char[input.Length - 1];
			for (int i = 0; i < chars.Length; i++) chars[i] = (char)(input[i] ^ 0xA8);
			string str = new string(chars);
			byte[] data = Convert.FromBase64String(str);

			byte checksum = Checksum(data);
			if (checksum != input[input.Length - 1]) return null;
			return data;
		}

		/// <summary>
		/// Adds the bytes, divides by 8 and keeps the low byte. For example, a sum of 100 gives 12,
		/// and a sum of 2050 gives 256, which wraps to 0.
		/// </summary>
		private static byte Checksum(byte[] data)
		{
			int sum = 0;
			for (int i = 0; i < data.Length; i++)
				sum += data[i];
			return (byte)(sum / 8);
		}
	}
}
