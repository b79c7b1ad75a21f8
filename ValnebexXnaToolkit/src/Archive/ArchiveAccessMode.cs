namespace Valnebex.Xna.Toolkit.Archive
{
    /// <summary>
    /// Enumeration type representing the modes available for accessing archived resources.
    /// </summary>
    public enum ArchiveAccessMode
    {
        /// <summary>
        /// Only check the information in the resource archive when attempting to access
        /// one of the contained resources
        /// </summary>
        ArchiveOnly,

        /// <summary>
        /// Consult the resource archive
        /// </summary>
        ArchiveFirst,

        /// <summary>
        /// Attempt to obtain a resource using a normal lookup operation on the file system.
        /// If the resource is not found, check within the parent directory for the .pak (archive)
        /// file.
        /// </summary>
        DirectFileFirst,

        /// <summary>
        /// Open the resource archive once and keep it open; only the archive is consulted.
        /// </summary>
        Keep,
    }
}
