/*
 * Holds one stage pattern's settings: a line count, a time limit and named lists of placements.
 * Write emits the two integers, the number of names, then each name's string and its list, handing
 * each placement to Appearance. Read consumes the same sequence and clamps the two integers.
 */
using System.Collections.Generic;
using System.IO;

namespace Skylight.Runtime {
    public sealed class StageData {
        public int TotalLines { get; set; }
        public int LimitTime { get; set; }
        public Dictionary<string, List<Appearance>> Appearances { get; private set; }

        internal StageData() {
            TotalLines = 2;
            LimitTime = 60;
            Appearances = new Dictionary<string, List<Appearance>>();
        }

        internal void Write(BinaryWriter writer) {
            writer.Write(TotalLines);
            writer.Write(LimitTime);
            // Dictionary enumeration order sets the record order in the file, and Read does not
            // depend on it.
            writer.Write(Appearances.Count);
            foreach (var kvp in Appearances) {
                // BinaryWriter writes the string with a length prefix, which ReadString relies on
                // to read it back.
                writer.Write(kvp.Key);
                writer.Write(kvp.Value.Count);
                for (int i = 0; i < kvp.Value.Count; ++i) {
                    kvp.Value[i].Write(writer);
                }
            }
        }

        internal static StageData Read(BinaryReader reader) {
            StageData data = new StageData();
            data.TotalLines = reader.ReadInt32();
            data.LimitTime = reader.ReadInt32();
            // Values loaded from a file are raised to at least 2 lines (the climb starts on step 1)
            // and 10 seconds; new instances start at 2 and 60, so their values read back unchanged.
            if (data.TotalLines < 2) data.TotalLines = 2;
            if (data.LimitTime < 10) data.LimitTime = 10;

            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i) {
                string name = reader.ReadString();
                // Dictionary.Add throws ArgumentException if a name repeats in the stream, which
                // ends the load.
                data.Appearances.Add(name, ReadAppearanceList(reader));
            }
            return data;
        }

        private static List<Appearance> ReadAppearanceList(BinaryReader reader) {
            List<Appearance> list = new List<Appearance>();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i) {
                list.Add(Appearance.Read(reader));
            }
            return list;
        }
    }
}
