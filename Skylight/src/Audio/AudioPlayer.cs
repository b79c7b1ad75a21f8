/*
 * Plays XACT cues for the game by turning each SoundEffect or Music enum value into a cue name
 * equal to its ToString text. The MyAudioManager constructor passes itself to Initialize. Every
 * other method reads banks and categories through that manager, so none of them may run before it.
 * Sound effects are fire-and-forget through the sound bank. The last music cue is kept so its
 * pitch variable can be changed later, while volume and stopping act on whole categories.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Valnebex.Xna.Extensions;
using Valnebex.Xna.Toolkit.Utilities;

namespace Skylight.Audio
{
    /// <summary>
    /// プレイヤーの再生処理を補助するクラスです。
    /// </summary>
    sealed class AudioPlayer : Singleton<AudioPlayer>
    {
        MyAudioManager audioManager;
        Cue currentMusicCue;
        /// <summary>
        /// Both maps are filled once in the constructor, so a lookup for any declared enum value
        /// always finds a name.
        /// </summary>
        readonly Dictionary<SoundEffect, string> soundToCueNameDic = new Dictionary<SoundEffect, string>();
        readonly Dictionary<Music, string> musicToCueNameDic = new Dictionary<Music, string>();

        #region Initialize

        AudioPlayer()
        {
            foreach (SoundEffect se in EnumHelper.GetValues<SoundEffect>())
            {
                soundToCueNameDic.Add(se, se.ToString());
            }
            foreach (Music music in EnumHelper.GetValues<Music>())
            {
                musicToCueNameDic.Add(music, music.ToString());
            }
        }

        /// <summary>
        /// オーディオ再生の準備をします。
        /// </summary>
        /// <param name="audioManager">再生に用いる <see cref="MyAudioManager"/>。</param>
        public void Initialize(MyAudioManager audioManager)
        {
            if (audioManager == null) { throw new ArgumentNullException("audioManager"); }
            this.audioManager = audioManager;
        }

        #endregion
        #region SoundEffect

        /// <summary>
        /// 効果音を再生します。
        /// </summary>
        /// <param name="se">効果音。</param>
        public void Play(SoundEffect se)
        {
            // PlayCue starts a new cue instance without keeping it, so the same effect can overlap
            // itself and cannot be stopped or adjusted on its own.
            audioManager.SoundBank.PlayCue(soundToCueNameDic[se]);
        }

        #endregion
        #region Music

        /// <summary>
        /// 音楽を再生します。
        /// </summary>
        /// <param name="music">音楽キュー。</param>
        public void Play(Music music)
        {
            // A fresh cue is fetched on every call and replaces the stored one. A music cue that
            // was already playing is not stopped here, only forgotten, so later pitch changes
            // reach only the newest cue.
            currentMusicCue = audioManager.MusicBank.GetCue(musicToCueNameDic[music]);
            currentMusicCue.Play();
        }

        /// <summary>
        /// 音楽の再生を終了します。
        /// </summary>
        public void StopMusic()
        {
            // Stops everything in the Music category rather than just the stored cue.
            // currentMusicCue keeps its reference, so SetMusicPitch still targets it afterwards.
            audioManager.MusicCategory.Stop(AudioStopOptions.AsAuthored);
        }

        /// <summary>
        /// 効果音の音量を制御します。
        /// </summary>
        /// <param name="value">音量。0.0f 以上 1.0f 以下の値を指定します。</param>
        public void SetSoundEffectVolume(float value)
        {
            // Out-of-range input is clamped, not rejected: 1.5 becomes 1.0 and -0.2 becomes 0.0.
            audioManager.SoundCategory.SetVolume(MathHelper.Clamp(value, 0.0f, 1.0f));
        }

        /// <summary>
        /// 音楽の音量を制御します。
        /// </summary>
        /// <param name="value">音量。0.0f 以上 1.0f 以下の値を指定します。</param>
        public void SetMusicVolume(float value)
        {
            audioManager.MusicCategory.SetVolume(MathHelper.Clamp(value, 0.0f, 1.0f));
        }

        /// <summary>
        /// 音楽の再生ピッチを制御します。
        /// </summary>
        /// <param name="value">ピッチ。-1.0f 以上 1.0f 以下の値を指定します。
        /// <para>指定内容は -12.0f 以上 12.0f 以下に写像されてゲームに渡されます。</para></param>
        public void SetMusicPitch(float value)
        {
            // Before any music has been played there is no cue, and the call is silently ignored.
            if (currentMusicCue != null)
            {
                // Example: 0.5 gives 6.0, and 3.0 is first clamped to 1.0, giving 12.0. The cue
                // must define a variable named Pitch to receive it.
                float cueValue = 12.0f * MathHelper.Clamp(value, -1.0f, 1.0f);
                currentMusicCue.SetVariable("Pitch", cueValue);
            }
        }

        #endregion
    }
}
