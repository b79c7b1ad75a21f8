/*
 * Loads content from an archive instead of loose files: OpenStream turns each asset name into an
 * archive path and hands that stream to the base ContentManager, which reads the asset from it.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Valnebex.Xna.Toolkit.Archive
{
    /// <summary>
    /// A content manager that reads "&lt;RootDirectory&gt;/&lt;asset&gt;.xnb" through an <see cref="ArchiveManager"/>.
    /// </summary>
    public class ArchiveContentManager : ContentManager
    {
        private readonly ArchiveManager archive;

        public ArchiveContentManager(IServiceProvider services, ArchiveManager archive)
            : base(services)
        {
            this.archive = archive;
        }

        public ArchiveContentManager(IServiceProvider services, ArchiveManager archive, string rootDirectory)
            : base(services, rootDirectory)
        {
            this.archive = archive;
        }

        protected override Stream OpenStream(string assetName)
        {
            try
            {
                // With RootDirectory "Content", the asset "Boss/Head" opens
                // "Content/Boss/Head.xnb".
                return archive.OpenStream(RootDirectory + "/" + assetName + ".xnb");
            }
            catch (FileNotFoundException e)
            {
                // Rethrown as ContentLoadException, the failure type ContentManager callers
                // expect, with the original kept as the inner exception.
                throw new ContentLoadException("The content file was not found.", e);
            }
        }
    }
}
