/*
 * Holds a grid of stage patterns, indexed by stage and then pattern, with every stage having the
 * same number of patterns. It is either built with default StageData or loaded from a stream or
 * file. Write stores the stage count, the pattern count, then every StageData stage by stage, and
 * Read rebuilds the grid in that order. File access uses UTF-8 in both directions, so names
 * round-trip.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Skylight.Runtime {
    public sealed class StageDataSet {
        public int StageCount { get { return stages.Count; } }
        /// <summary>
        /// Reads the first stage, so with zero stages this throws ArgumentOutOfRangeException.
        /// </summary>
        public int PatternCount { get { return stages[0].Length; } }
        public StageData this[int stageNo, int patternNo] { get { return stages[stageNo][patternNo]; } }

        private List<StageData[]> stages = new List<StageData[]>();

        public StageDataSet(int maxStages, int maxPatterns) {
            for (int i = 0; i < maxStages; ++i) {
                List<StageData> list = new List<StageData>();
                for (int j = 0; j < maxPatterns; ++j) {
                    list.Add(new StageData());
                }
                stages.Add(list.ToArray());
            }
        }

        public StageDataSet(string fileName) {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(fileName), Encoding.UTF8)) {
                Read(reader);
            }
        }

        public StageDataSet(BinaryReader reader) {
            Read(reader);
        }

        public void Write(BinaryWriter writer) {
            writer.Write(stages.Count);
            // One pattern count covers all stages; for example, 3 stages of 2 patterns writes 3,
            // 2, then six records.
            writer.Write(stages[0].Length);
            for (int i = 0; i < stages.Count; ++i) {
                foreach (StageData stageData in stages[i]) {
                    stageData.Write(writer);
                }
            }
        }

        public void Write(string fileName) {
            using (BinaryWriter writer = new BinaryWriter(File.Create(fileName), Encoding.UTF8)) {
                Write(writer);
            }
        }

        private void Read(BinaryReader reader) {
            int stageCount = reader.ReadInt32();
            int patternCount = reader.ReadInt32();
            for (int i = 0; i < stageCount; ++i) {
                List<StageData> list = new List<StageData>();
                for (int j = 0; j < patternCount; ++j) {
                    list.Add(StageData.Read(reader));
                }
                stages.Add(list.ToArray());
            }
        }
    }
}
