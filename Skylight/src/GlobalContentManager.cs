using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Valnebex.Xna.Toolkit.Archive;

namespace Skylight
{
	/// <summary>
	/// ゲーム全体からコンテンツにアクセスするためのクラスです。
	/// </summary>
	internal static class GlobalContentManager
	{
		private static string ArchiveFileName = "Data.bin";

		private static Dictionary<string, ContentManager> contentDictionary;

		/// <summary>
		/// <see cref="Valnebex.Xna.Toolkit.Archive.ArchiveManager" /> のインスタンスを取得します。
		/// </summary>
		public static ArchiveManager Archive { get; private set; }

		/// <summary>
		/// Each screen's content manager and every category share this one archive, opened in Keep
		/// mode.
		/// </summary>
		static GlobalContentManager()
		{
			GlobalContentManager.contentDictionary = new Dictionary<string, ContentManager>();
			GlobalContentManager.Archive = new ArchiveManager(ArchiveFileName);
			GlobalContentManager.Archive.AccessMode = ArchiveAccessMode.Keep;
		}

		/// <summary>
		/// 内部的な <see cref="Valnebex.Xna.Toolkit.Archive.ArchiveContentManager" /> インスタンスを登録します。
		/// </summary>
		/// <param name="serviceProvider">登録する <see cref="System.IServiceProvider" /> のインスタンスを指定します。</param>
		/// <param name="categoryName">カテゴリ名を指定します。</param>
		/// <param name="contentRoot">コンテンツは相対パスで指定します。</param>
		/// <remarks>
		/// 名が categoryName であるインスタンスは <see cref="Skylight.GlobalContentManager.GetContentManager" /> で返ってきます。
		/// </remarks>
		public static void AddContentCategory(IServiceProvider serviceProvider, string categoryName, string contentRoot)
		{
			var newContentManager = new ArchiveContentManager(serviceProvider, Archive, contentRoot);
			// Adding a category name that already exists throws.
			contentDictionary.Add(categoryName, newContentManager);
		}

		/// <summary>
		/// 内部的な <see cref="Valnebex.Xna.Toolkit.Archive.ArchiveContentManager" /> のインスタンスを取得します。
		/// </summary>
		/// <param name="categoryName">取得する <see cref="Valnebex.Xna.Toolkit.Archive.ArchiveContentManager" /> のインスタンスを指定します。</param>
		public static ContentManager GetContentManager(string categoryName)
		{
			// An unregistered name throws KeyNotFoundException.
			return contentDictionary[categoryName];
		}

		/// <summary>
		/// すべてのコンテンツをアンロードします。
		/// </summary>
		public static void UnloadAllContent()
		{
			foreach (var kvp in contentDictionary)
				kvp.Value.Unload();
		}
	}
}
