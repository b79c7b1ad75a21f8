using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Toolkit.Components;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Audio
{
    /// <summary>
    /// オーディオ管理のためのコンポーネントを表します。
    /// </summary>
    sealed class MyAudioManager : AudioManager
    {
        /// <summary>
        /// 効果音キューが格納された <see cref="SoundBank"/> を取得します。
        /// </summary>
        public SoundBank SoundBank { get; private set; }
        /// <summary>
        /// 音楽キューが格納された <see cref="SoundBank"/> を取得します。
        /// </summary>
        public SoundBank MusicBank { get; private set; }
        /// <summary>
        /// 効果音を格納した <see cref="AudioCategory"/> を取得します。
        /// </summary>
        public AudioCategory SoundCategory { get; private set; }
        /// <summary>
        /// 音楽を格納した <see cref="AudioCategory"/> を取得します。
        /// </summary>
        public AudioCategory MusicCategory { get; private set; }

        /// <summary>
        /// <see cref="MyAudioManager"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="game">この <see cref="MyAudioManager"/> が属する <see cref="Game"/>。</param>
        public MyAudioManager(Game game)
            : base(game, "Audio/Audio.xgs")
        {
            // Bank and category names here must match those authored in Audio.xgs, or the lookups
            // below fail.
            WaveBanks.Add("Audio/Sound Wave Bank.xwb");
            // The music wave bank uses the offset and packet-size overload meant for streaming;
            // MonoGame cannot stream XACT, so AudioManager loads it whole.
            WaveBanks.Add("Audio/Music Wave Bank.xwb", 0, 16);
            SoundBanks.Add("Sound", "Audio/Sound Bank.xsb");
            SoundBanks.Add("Music", "Audio/Music Bank.xsb");

            // These lookups rely on the two SoundBanks.Add calls above having registered the
            // "Sound" and "Music" keys.
            SoundBank = SoundBanks["Sound"];
            MusicBank = SoundBanks["Music"];
            SoundCategory = AudioEngine.GetCategory("Default");
            MusicCategory = AudioEngine.GetCategory("Music");

            // One engine update right after loading lets the banks and categories become usable
            // before the first frame.
            AudioEngine.Update();

            // Hooks the singleton player to this instance during construction, so AudioPlayer is
            // usable before the component's Initialize runs.
            AudioPlayer.Instance.Initialize(this);
        }

        /// <summary>
        /// 基になる <see cref="Game"/> と関連付けられているすべてのコンポーネントを初期化します。
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            RegisterDebugCommands();
        }

        #region デバッグコマンド

        /// <summary>
        /// The call to this method is removed unless DEBUG_CONSOLE is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_CONSOLE")]
        void RegisterDebugCommands()
        {
        }
        #endregion
    }
}
