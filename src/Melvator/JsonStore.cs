/*
 * Provides keyed stores of JSON data read from resource files. Keys are strings, and the int
 * overloads use the key's string form; the stores also offer predicate searches and optional
 * per-property value indexes. CommonJsonStore holds the merged data. LazyJsonStore defers building
 * its inner store and replays queued loads and index requests on first read. QuestDataJsonStore
 * loads quest data in part files and fetches a missing part when a key is looked up through
 * JsonStore<QuestData>.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Melvator.Data;
using Melvator.Log;
using Melvator.Util;
using Melvator.Farm;

namespace Melvator {
    public static class JsonStoreExtension {
        /// <summary>
        /// TryGetValue sets result to default(T) on a miss, so the conditional is what returns the
        /// caller's value; for example, a missing key with defaultValue 5 returns 5.
        /// </summary>
        public static T GetValueOrDefault<T>(this JsonStore<T> jsonStore, string key, T defaultValue = default(T)) {
            var result = defaultValue;
            return jsonStore.TryGetValue(key, out result) ? result : defaultValue;
        }
    }
}
namespace Melvator {
    public interface JsonStore<T> : IEnumerable<KeyValuePair<string, T>> {
        Dictionary<string, Dictionary<object, List<string>>> Index {
            get;
        }

        JsonStore<T> LoadMore(string source);

        T this[int key] {
            get;
        }

        bool ContainsKey(int key);
        bool TryGetValue(int key, out T value);

        T this[string key] {
            get;
        }

        bool ContainsKey(string key);
        bool TryGetValue(string key, out T value);

        T Find(System.Predicate<T> match);
        List<T> FindAll(System.Predicate<T> match);
        void CreateIndex(string propertyName);
        List<string> FindIndex(string index, object find);

        int Count {
            get;
        }

        IEnumerable<string> Keys {
            get;
        }

        IEnumerable<T> Values {
            get;
        }
    }
    /// <summary>
    /// Builds its TJsonStore only when first read; LoadMore and CreateIndex calls made earlier are
    /// queued and replayed by LazyLoad. Calls on Dict bind through the JsonStore&lt;T&gt;
    /// constraint, so explicit interface implementations in TJsonStore run, such as
    /// QuestDataJsonStore's part loading.
    /// </summary>
    internal class LazyJsonStore<TJsonStore, T> : JsonStore<T> where TJsonStore : class, JsonStore<T>, new() {
        private Util.Lazy<TJsonStore> dict;
        private List<string> pendingSources = new List<string>();
        private List<string> pendingIndices = new List<string>();

        public LazyJsonStore() {
            dict = new Util.Lazy<TJsonStore>(LazyLoad, true);
        }

        private TJsonStore Dict {
            get { return dict.Value; }
        }

        /// <summary>
        /// Loads every queued source in call order before creating the queued indexes, so each
        /// index covers all data loaded so far.
        /// </summary>
        private TJsonStore LazyLoad() {
            var result = new TJsonStore();
            foreach (var source in pendingSources) {
                result.LoadMore(source);
            }
            foreach (var index in pendingIndices) {
                result.CreateIndex(index);
            }
            return result;
        }

        /// <summary>
        /// Queues the source while the inner store is unbuilt and loads it at once afterwards. It
        /// returns this wrapper, not the inner store, so chained calls stay deferred.
        /// </summary>
        public JsonStore<T> LoadMore(string source) {
            if (!dict.IsValueCreated) {
                pendingSources.Add(source);
            } else {
                Dict.LoadMore(source);
            }
            return this;
        }

        /// <summary>
        /// Every read member, including Index, Count and enumeration, goes through Dict and so
        /// triggers the deferred build on first use.
        /// </summary>
        public Dictionary<string, Dictionary<object, List<string>>> Index {
            get { return Dict.Index; }
        }

        public T this[int key] {
            get { return Dict[key]; }
        }

        public bool ContainsKey(int key) {
            return Dict.ContainsKey(key);
        }

        public bool TryGetValue(int key, out T value) {
            return Dict.TryGetValue(key, out value);
        }

        public T this[string key] {
            get { return Dict[key]; }
        }

        public bool ContainsKey(string key) {
            return Dict.ContainsKey(key);
        }

        public bool TryGetValue(string key, out T value) {
            return Dict.TryGetValue(key, out value);
        }

        public T Find(Predicate<T> match) {
            return Dict.Find(match);
        }

        public List<T> FindAll(Predicate<T> match) {
            return Dict.FindAll(match);
        }

        public void CreateIndex(string propertyName) {
            if (!dict.IsValueCreated) {
                pendingIndices.Add(propertyName);
            } else {
                Dict.CreateIndex(propertyName);
            }
        }

        public List<string> FindIndex(string index, object find) {
            return Dict.FindIndex(index, find);
        }

        public int Count {
            get { return Dict.Count; }
        }

        public IEnumerable<string> Keys {
            get { return Dict.Keys; }
        }

        public IEnumerable<T> Values {
            get { return Dict.Values; }
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() {
            return Dict.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Holds the merged contents of every loaded file in one string-keyed dictionary; a key that
    /// appears in a later file replaces the earlier value.
    /// </summary>
    internal class CommonJsonStore<T> : JsonStore<T> {
        private Dictionary<string, T> dict = new Dictionary<string, T>();
        private HashSet<string> indexes = new HashSet<string>();

        public CommonJsonStore() {
        }

        public Dictionary<string, Dictionary<object, List<string>>> Index { get; set; }


        public JsonStore<T> LoadMore(string source) {
            var sw = Stopwatch.StartNew();

            // The source is a path relative to ResourceHelper.Path, such as
            // Quests/QuestData105.qlt.
            string path = Path.Combine(ResourceHelper.Path, source);
            var more = SolJSON.Convert.JsonConverter.ToObjectFromFile<Dictionary<string, T>>(path);
            if (more == null) {
                return this;
            }
            foreach (var pair in more) {
                dict[pair.Key] = pair.Value;
            }

            // Only the entries from this file are indexed here, because entries loaded earlier
            // were indexed when they arrived.
            foreach (string index in indexes) {
                CreateIncrementalIndex(index, more);
            }

            sw.Stop();

            // The check uses the total across all loaded files, so the warning appears only while
            // the whole store is still empty.
            if (dict.Count == 0) {
                Logger.Instance.LogWarningFormat("JsonStore", "ConstData {0} return 0 items", source);
            }

            return this;
        }

        public T this[int key] {
            get {
                // The int key is looked up by its decimal string, so 12 reads "12". A miss
                // rethrows KeyNotFoundException naming the key, with the original exception kept
                // as the inner exception.
                try {
                    return dict[key.ToString()];
                } catch (KeyNotFoundException ex) {
                    throw new KeyNotFoundException(string.Format("Key: {0}", key), ex);
                }
            }
        }

        public bool ContainsKey(int key) {
            return dict.ContainsKey(key.ToString());
        }

        public bool TryGetValue(int key, out T value) {
            return dict.TryGetValue(key.ToString(), out value);
        }

        public T this[string key] {
            get {
                try {
                    return dict[key.ToString()];
                } catch (KeyNotFoundException ex) {
                    throw new KeyNotFoundException(string.Format("Key: {0}", key), ex);
                }
            }
        }

        public bool ContainsKey(string key) {
            return dict.ContainsKey(key);
        }

        public bool TryGetValue(string key, out T value) {
            return dict.TryGetValue(key, out value);
        }

        /// <summary>
        /// Scans in dictionary enumeration order and returns the first match, or default(T) when
        /// nothing matches.
        /// </summary>
        public T Find(System.Predicate<T> match) {
            foreach (var kvp in this) {
                if (match(kvp.Value)) {
                    return kvp.Value;
                }
            }
            return default(T);
        }

        public List<T> FindAll(System.Predicate<T> match) {
            var result = new List<T>();
            foreach (var kvp in this) {
                if (match(kvp.Value)) {
                    result.Add(kvp.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the given entries to the value table for propertyName, creating Index and the
        /// property's table first. The empty table is added even when T lacks that public property
        /// or its public getter, so FindIndex on it returns an empty list.
        /// </summary>
        private void CreateIncrementalIndex(string propertyName, IEnumerable<KeyValuePair<string,T>> list) {
            if (this.Index == null) {
                this.Index = new Dictionary<string, Dictionary<object, List<string>>>();
            }

            if (!this.Index.ContainsKey(propertyName)) {
                this.Index.Add(propertyName, new Dictionary<object, List<string>>());
            }

            var property = typeof(T).GetProperty(propertyName);
            if (property == null) {
                return;
            }

            var getMethod = property.GetGetMethod();
            if (getMethod == null) {
                return;
            }

            foreach (var pair in list) {
                var value = getMethod.Invoke(pair.Value, null);
                if (value == null) {
                    continue;
                }

                // Values serve as dictionary keys compared with Equals on the boxed value, so an
                // int property holding 3 matches a find value of 3 but not 3L.
                if (!this.Index[propertyName].ContainsKey(value)) {
                    this.Index[propertyName].Add(value, new List<string>());
                }

                if (!this.Index[propertyName][value].Contains(pair.Key)) {
                    this.Index[propertyName][value].Add(pair.Key);
                }
            }
        }

        /// <summary>
        /// HashSet.Add returns false for a name already registered, so repeat calls do nothing. The
        /// first call indexes everything loaded so far.
        /// </summary>
        public void CreateIndex(string propertyName) {
            if (indexes.Add(propertyName)) {
                CreateIncrementalIndex(propertyName, dict);
            }
        }

        /// <summary>
        /// A missing index name or value yields a new empty list. A hit returns the list held
        /// inside Index itself, so changes to it change the index.
        /// </summary>
        public List<string> FindIndex(string index, object find) {
            if (this.Index == null || !this.Index.ContainsKey(index) || !this.Index[index].ContainsKey(find)) {
                return new List<string>();
            } else {
                return this.Index[index][find];
            }
        }

        public int Count {
            get {
                return dict.Count;
            }
        }

        public IEnumerable<string> Keys {
            get {
                return dict.Keys;
            }
        }

        public IEnumerable<T> Values {
            get {
                return dict.Values;
            }
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator() {
            return dict.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Quest data split across part files named after a quest id. The constructor preloads the
    /// parts for the current user's quests whose reward has not been received, plus the first
    /// quest. Other parts load when a lookup through JsonStore&lt;QuestData&gt; misses.
    /// </summary>
    internal class QuestDataJsonStore : CommonJsonStore<QuestData>, JsonStore<QuestData> {
        public QuestDataJsonStore() : base() {
            var partFileNames = new HashSet<string>();
            var quests = User.Instance.Quests;
            foreach (var questKvp in quests) {
                if (questKvp.Value == null || questKvp.Value.RewardReceived) {
                    continue;
                }
                var partFileName = GetPartedQltFileName(questKvp.Value.Id);
                if (!partFileNames.Contains(partFileName)) {
                    partFileNames.Add(partFileName);
                }
            }

            // Preload 1st quest
            var firstQuestPartFileName = GetPartedQltFileName(SystemOption.FirstQuestId);
            if (!partFileNames.Contains(firstQuestPartFileName)) {
                partFileNames.Add(firstQuestPartFileName);
            }

            foreach (var fileName in partFileNames) {
                LoadMore(fileName);
            }
        }

        private static string GetQltFileName() {
            return "QuestData.qlt";
        }

        /// <summary>
        /// Maps a quest id to its part file; for example, id 105 gives Quests/QuestData105.qlt.
        /// </summary>
        private static string GetPartedQltFileName(string id) {
            return string.Format("Quests/QuestData{0}.qlt", id);
        }

        /// <summary>
        /// Inside this class, this[key] and the other calls bind to the public CommonJsonStore
        /// members, so there is no recursion. Callers holding the concrete type skip the part
        /// check.
        /// </summary>
        QuestData JsonStore<QuestData>.this[int key] {
            get {
                CheckPartLoaded(key);
                return this[key];
            }
        }

        bool JsonStore<QuestData>.ContainsKey(int key) {
            CheckPartLoaded(key);
            return ContainsKey(key);
        }

        bool JsonStore<QuestData>.TryGetValue(int key, out QuestData value) {
            CheckPartLoaded(key);
            return TryGetValue(key, out value);
        }

        QuestData JsonStore<QuestData>.this[string key] {
            get {
                CheckPartLoaded(key);
                return this[key];
            }
        }

        bool JsonStore<QuestData>.ContainsKey(string key) {
            CheckPartLoaded(key);
            return ContainsKey(key);
        }

        bool JsonStore<QuestData>.TryGetValue(string key, out QuestData value) {
            CheckPartLoaded(key);
            return TryGetValue(key, out value);
        }

        /// <summary>
        /// Loads the part file named after the key whenever the key is absent, so each lookup of a
        /// key that no part contains tries the load again. Every entry in the loaded part is
        /// merged, not just this key.
        /// </summary>
        public void CheckPartLoaded(int key) {
            if (!ContainsKey(key)) {
                LoadMore(GetPartedQltFileName(key.ToString()));
            }
        }

        public void CheckPartLoaded(string key) {
            if (!ContainsKey(key)) {
                LoadMore(GetPartedQltFileName(key.ToString()));
            }
        }
    }
}
