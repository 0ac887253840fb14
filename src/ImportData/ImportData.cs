/*
 * Holds imported settings as public fields with no behaviour of their own; the types nest, with
 * RateImportData holding lists of RateBeatImportData and MusicPathImportData holding
 * MusicTuneImportData, each of which holds MusicToneImportData.
 */
using System.Collections.Generic;

namespace ImportData
{
    public class SpawnerImportData
    {
        /// <summary>
        /// Every list starts out empty rather than null, so an instance with no entries can be
        /// iterated without a null check.
        /// </summary>
        public List<int> SpawnDelays = new List<int>();
        public List<int> SpawnTimes = new List<int>();
        public List<int> UnitIDs = new List<int>();
        public List<int> Rows = new List<int>();
    }

    public class RateImportData
    {
        public int LoopStart;
        /// <summary>
        /// Each inner list is one pattern, a separate sequence of beats.
        /// </summary>
        public List<List<RateBeatImportData>> Patterns = new List<List<RateBeatImportData>>();
        public List<int> EndTimes = new List<int>();
    }

    public class RateBeatImportData
    {
        public int Time;
    }

    public class MusicPathImportData
    {
        public List<int> Durations = new List<int>();
        public List<int> StartTimes = new List<int>();
        public List<MusicTuneImportData> Tunes = new List<MusicTuneImportData>();
    }

    public class MusicTuneImportData
    {
        public int LoopPoint;
        public int EndTime;
        public List<int> PlayPoints = new List<int>();
        public List<MusicToneImportData> Tones = new List<MusicToneImportData>();
    }

    public class MusicToneImportData
    {
        public int Sound;
        public float Volume;
        public float Pitch;
    }
}
