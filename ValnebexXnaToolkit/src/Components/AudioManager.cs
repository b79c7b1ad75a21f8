using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Valnebex.Xna.Toolkit.Components
{
    /// <summary>
    /// XACT audio component: the engine of one settings file, its wave banks and its sound banks by name.
    /// Paths are relative to the program folder (MonoGame opens them through TitleContainer).
    /// </summary>
    public class AudioManager : GameComponent
    {
        public AudioEngine AudioEngine { get; private set; }

        public WaveBankCollection WaveBanks { get; private set; }

        public SoundBankCollection SoundBanks { get; private set; }

        public AudioManager(Game game, string settingsFile)
            : base(game)
        {
            AudioEngine = new AudioEngine(settingsFile);
            WaveBanks = new WaveBankCollection(AudioEngine);
            SoundBanks = new SoundBankCollection(AudioEngine);
        }

        public override void Update(GameTime gameTime)
        {
            AudioEngine.Update();
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SoundBanks.Dispose();
                WaveBanks.Dispose();
                AudioEngine.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class WaveBankCollection
    {
        private readonly AudioEngine engine;
        private readonly List<WaveBank> banks = new List<WaveBank>();

        internal WaveBankCollection(AudioEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>Loads a whole (in-memory) wave bank.</summary>
        public void Add(string file)
        {
            banks.Add(new WaveBank(engine, file));
        }

        /// <summary>Adds a wave bank built for streaming.</summary>
        public void Add(string file, int offset, short packetSize)
        {
            // MonoGame's DesktopGL WaveBank has no XACT streaming: a cue of a bank opened with the
            // streaming constructor throws NotImplementedException when played. So the bank is
            // loaded whole; offset and packetSize only mattered to XNA's streaming.
            Add(file);
        }

        internal void Dispose()
        {
            foreach (WaveBank bank in banks)
            {
                bank.Dispose();
            }
            banks.Clear();
        }
    }

    public class SoundBankCollection
    {
        private readonly AudioEngine engine;
        private readonly Dictionary<string, SoundBank> banks = new Dictionary<string, SoundBank>();

        internal SoundBankCollection(AudioEngine engine)
        {
            this.engine = engine;
        }

        public SoundBank this[string name]
        {
            get { return banks[name]; }
        }

        /// <summary>Loads a sound bank and registers it under <paramref name="name"/>.</summary>
        public void Add(string name, string file)
        {
            banks.Add(name, new SoundBank(engine, file));
        }

        internal void Dispose()
        {
            foreach (SoundBank bank in banks.Values)
            {
                bank.Dispose();
            }
            banks.Clear();
        }
    }
}
