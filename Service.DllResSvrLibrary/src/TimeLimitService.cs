using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Utilities.AppTool;

namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The free allowance of the data manager: items used per LimitType, kept in the program's
    /// AppData folder.
    /// </summary>
    public class TimeLimitService
    {
        private static readonly Lazy<TimeLimitService> instance = new Lazy<TimeLimitService>(() => new TimeLimitService());
        public static TimeLimitService Instance => instance.Value;

        private Dictionary<LimitType, int> used;

        /// <summary>
        /// The file the used counts are kept in.
        /// </summary>
        public string StorePath { get; set; } = Path.Combine(ApplicationTool.GetAPPDATAPath(), "limit.json");

        /// <summary>
        /// The free items of each type.
        /// </summary>
        public int DefaultLimitCount => 50;

        /// <summary>
        /// The free items of this type not used yet.
        /// </summary>
        public int GetFreeCount(LimitType type)
        {
            lock (this)
            {
                Load().TryGetValue(type, out int count);
                return Math.Max(0, DefaultLimitCount - count);
            }
        }

        /// <summary>
        /// Sets the used items of this type; save writes the counts to the store.
        /// </summary>
        public void SetUsedCount(LimitType type, int count, bool save)
        {
            lock (this)
            {
                Load()[type] = count;
                if (save)
                {
                    File.WriteAllText(StorePath, JsonConvert.SerializeObject(used));
                }
            }
        }

        private Dictionary<LimitType, int> Load()
        {
            if (used == null)
            {
                used = File.Exists(StorePath) ? JsonConvert.DeserializeObject<Dictionary<LimitType, int>>(File.ReadAllText(StorePath)) : new Dictionary<LimitType, int>();
            }
            return used;
        }
    }
}
