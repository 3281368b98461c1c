// In-memory store of the API server stand-in (see Program.cs): named tables of JSON rows, loaded
// from seed.json at start and lost when the server stops.
using System.Text.Json.Nodes;

namespace ApiServer;

/// <summary>
/// Tables of JSON rows by name. Every row is a case-insensitive JsonObject, so "syncId" and
/// "SyncId" are the same property, as they are for the program's JSON reader. Callers take
/// the store's lock around every use.
/// </summary>
sealed class Store
{
    /// <summary>Options for every node the store holds or parses: property names ignore case.</summary>
    public static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };

    readonly Dictionary<string, List<JsonObject>> tables = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>The last id handed out per table and id property, so deleted ids are not reused.</summary>
    readonly Dictionary<string, int> lastIds = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Loads seed.json: an object whose properties are tables, each an array of rows.</summary>
    public static Store Load(string path)
    {
        var store = new Store();
        var seed = JsonNode.Parse(File.ReadAllText(path), Options)!.AsObject();
        foreach (var (name, rows) in seed)
            store.tables[name] = rows!.AsArray().Select(r => r!.AsObject()).ToList();
        return store;
    }

    /// <summary>The rows of a table; an unknown name gives a new empty table.</summary>
    public List<JsonObject> Table(string name)
    {
        if (!tables.TryGetValue(name, out var rows))
            tables[name] = rows = new List<JsonObject>();
        return rows;
    }

    /// <summary>The row whose id property equals id, or null.</summary>
    public JsonObject? Find(string table, string idKey, JsonNode? id)
    {
        int wanted = Int(id);
        return wanted == 0 ? null : Table(table).FirstOrDefault(r => Int(r[idKey]) == wanted);
    }

    /// <summary>
    /// Stores one item sent by the program and returns its id. The item updates the row with
    /// its id when that is above 0 and stored, else the row with its SyncId (an edit may send
    /// id 0 with the row's SyncId); otherwise it becomes a new row with the next id. The sent
    /// properties overwrite the stored ones, except the id; the client's SyncStatus is not kept.
    /// </summary>
    public int Save(string table, string idKey, JsonObject item)
    {
        var rows = Table(table);
        string? syncId = Str(item["SyncId"]);
        var row = Find(table, idKey, item[idKey])
                  ?? (string.IsNullOrEmpty(syncId) ? null : rows.FirstOrDefault(r => Str(r["SyncId"]) == syncId));
        int id;
        if (row is null)
        {
            id = NextId(table, idKey);
            row = new JsonObject(Options);
            rows.Add(row);
        }
        else
        {
            id = Int(row[idKey]);
        }
        foreach (var (key, value) in item)
            if (!key.Equals("SyncStatus", StringComparison.OrdinalIgnoreCase))
                row[key] = value?.DeepClone();
        row[idKey] = id;
        return id;
    }

    /// <summary>Removes the rows that match and returns how many went.</summary>
    public int Remove(string table, Func<JsonObject, bool> match) => Table(table).RemoveAll(r => match(r));

    /// <summary>The next free id of a table: one above every id given out or stored so far.</summary>
    public int NextId(string table, string idKey)
    {
        string key = table + "." + idKey;
        int max = Table(table).Select(r => Int(r[idKey])).DefaultIfEmpty(0).Max();
        lastIds[key] = Math.Max(lastIds.GetValueOrDefault(key), max) + 1;
        return lastIds[key];
    }

    /// <summary>A JSON number or digit string as an int; anything else (null, text) is 0.</summary>
    public static int Int(JsonNode? node)
    {
        if (node is not JsonValue value) return 0;
        if (value.TryGetValue<int>(out int number)) return number;
        return value.TryGetValue<string>(out var text) && int.TryParse(text, out number) ? number : 0;
    }

    /// <summary>A JSON string or number as its text; null for null, objects and arrays.</summary>
    public static string? Str(JsonNode? node) => node is JsonValue value ? value.ToString() : null;
}
