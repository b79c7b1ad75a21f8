namespace Skylight.Runtime {
    /// <summary>
    /// Stored in files as its integer value, so existing numbers must not change. Fixed means no
    /// area is given, while All means the whole screen.
    /// </summary>
    public enum AppearanceArea {
        /// <summary>
        /// 指定なし
        /// </summary>
        Fixed = 0,
        /// <summary>
        /// 左側
        /// </summary>
        Left = 1,
        /// <summary>
        /// 中央
        /// </summary>
        Center = 2,
        /// <summary>
        /// 右側
        /// </summary>
        Right = 3,
        /// <summary>
        /// 翼あり
        /// </summary>
        Side = 4,
        /// <summary>
        /// 指定しない(全域)
        /// </summary>
        All = 5,
    }
}
