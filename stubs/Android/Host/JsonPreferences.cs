// Stands in for Android's SharedPreferences behind MAUI Essentials' Preferences: every value is
// kept in ONE JSON file, preferences.json in the data folder (env BRIMERIA_DATA, default
// ~/.brimeria), written again on every change so a restarted host reads it back.
// File layout: { "key": "value", ..., "<sharedName>": { "key": "value" } } — the default store's
// values at the top, each named store as an object. Values are strings (numbers and booleans in
// invariant form); a file written by hand may use JSON numbers and booleans too.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.Storage;

namespace Android.App;

internal sealed class JsonPreferences : IPreferences
{
    public static readonly JsonPreferences Instance = new();

    const string FileName = "preferences.json";

    readonly object mLock = new();
    // store name ("" for the default store) -> key -> value as text
    Dictionary<string, Dictionary<string, string>> mStores = new();
    string? mFolder;

    JsonPreferences() { }

    public string FilePath => Path.Combine(mFolder ?? PlatformServices.DataFolder, FileName);

    /// <summary>Reads the file of <paramref name="folder"/> again (what a restarted app sees).</summary>
    public void Load(string folder)
    {
        lock (mLock)
        {
            mFolder = folder;
            mStores = new();
            if (!File.Exists(FilePath))
                return;
            var root = JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject
                ?? throw new InvalidDataException($"{FilePath} does not hold a JSON object");
            foreach (var (name, node) in root)
            {
                if (node is JsonObject shared)
                {
                    var store = Store(name);
                    foreach (var (key, value) in shared)
                        if (value != null)
                            store[key] = Text(value);
                }
                else if (node != null)
                {
                    Store("")[name] = Text(node);
                }
            }
        }
    }

    static string Text(JsonNode node) =>
        node is JsonValue v && v.TryGetValue(out string? s) ? s : node.ToJsonString();

    Dictionary<string, string> Store(string? sharedName)
    {
        sharedName ??= "";
        if (!mStores.TryGetValue(sharedName, out var store))
            mStores[sharedName] = store = new Dictionary<string, string>();
        return store;
    }

    void Save()
    {
        var root = new JsonObject();
        if (mStores.TryGetValue("", out var main))
            foreach (var (key, value) in main)
                root[key] = value;
        foreach (var (name, store) in mStores)
        {
            if (name.Length == 0)
                continue;
            var obj = new JsonObject();
            foreach (var (key, value) in store)
                obj[key] = value;
            root[name] = obj;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
        var temp = FilePath + ".tmp";
        File.WriteAllText(temp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        File.Move(temp, FilePath, overwrite: true);
    }

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (mLock)
            return Store(sharedName).ContainsKey(key);
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (mLock)
        {
            if (Store(sharedName).Remove(key))
                Save();
        }
    }

    public void Clear(string? sharedName = null)
    {
        lock (mLock)
        {
            Store(sharedName).Clear();
            Save();
        }
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (mLock)
        {
            var store = Store(sharedName);
            // As on Android, setting null removes the key.
            if (value is null)
                store.Remove(key);
            else
                store[key] = value switch
                {
                    DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                    DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => value.ToString() ?? "",
                };
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        string? text;
        lock (mLock)
        {
            if (!Store(sharedName).TryGetValue(key, out text))
                return defaultValue;
        }
        try
        {
            object value = typeof(T) switch
            {
                var t when t == typeof(string) => text,
                var t when t == typeof(bool) => bool.Parse(text),
                var t when t == typeof(DateTime) => DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture)),
                var t when t == typeof(DateTimeOffset) => DateTimeOffset.Parse(text, CultureInfo.InvariantCulture),
                _ => Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture),
            };
            return (T)value;
        }
        catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
        {
            return defaultValue;
        }
    }
}
