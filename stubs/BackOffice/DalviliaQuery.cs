// Stands in for the back-office services the app talks to: the query language of the Dalvilia POS
// API stand-in (the "filters" JSON array, "filter-<property>" parameters and "with").
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace BackOffice;

/// <summary>
/// One condition. From <c>filters=[{"property":"type.ticket_event_id","value":"12",
/// "comparator":"=","logical":"AND","set":"event"}, ...]</c> or from <c>filter-order_id=8001</c>.
/// </summary>
public sealed class DalviliaFilter
{
    public string Property { get; init; } = "";
    /// <summary>=, !=, &lt;&gt;, &gt;, &gt;=, &lt;, &lt;=, LIKE, NOT LIKE, IS, IS NOT, IN, NOT IN (upper case).</summary>
    public string Comparator { get; init; } = "=";
    public JsonNode? Value { get; init; }
    /// <summary>True when "logical" is OR: joins this condition to the ones before it in its set.</summary>
    public bool Or { get; init; }
    public string? Set { get; init; }

    internal string[] Segments => Property.Split('.');
}

/// <summary>Thrown for a query the API refuses (answered 400).</summary>
public sealed class DalviliaBadRequest(string message) : Exception(message);

/// <summary>
/// A parsed query. Conditions in the same "set" are joined in order by their "logical"
/// (AND unless OR); a condition without a set stands alone; sets and lone conditions are all
/// AND-ed. A dotted property walks into embedded objects; through a list it means "some
/// element", and conditions on the same list must hold for the same element (as a join would).
/// Comparison is case-insensitive, and numeric when both sides are numbers ("5" = "5.000").
/// LIKE takes SQL wildcards (% and _) and otherwise means equality. A missing property is null.
/// </summary>
public sealed class DalviliaQuery
{
    private static readonly HashSet<string> Comparators = new(StringComparer.Ordinal)
    {
        "=", "!=", "<>", ">", ">=", "<", "<=", "LIKE", "NOT LIKE", "IS", "IS NOT", "IN", "NOT IN",
    };

    public List<DalviliaFilter> Filters { get; } = new();

    /// <summary>Relations asked for with <c>with=["stock_event_lines"]</c> (or a comma list).</summary>
    public HashSet<string> With { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Reads <c>filters</c>, every <c>filter-NAME</c> and <c>with</c>; throws <see cref="DalviliaBadRequest"/>.</summary>
    public static DalviliaQuery Parse(HttpRequest request)
    {
        var q = new DalviliaQuery();
        foreach (var (key, values) in request.Query)
        {
            if (key == "filters")
            {
                foreach (var raw in values)
                    if (!string.IsNullOrWhiteSpace(raw))
                        q.Filters.AddRange(ParseFilters(raw!));
            }
            else if (key.StartsWith("filter-", StringComparison.Ordinal) && key.Length > 7)
            {
                string property = key.Substring(7);
                if (values.Count == 1)
                    q.Filters.Add(new DalviliaFilter { Property = property, Comparator = "=", Value = JsonValue.Create(values[0]) });
                else
                    q.Filters.Add(new DalviliaFilter { Property = property, Comparator = "IN", Value = new JsonArray(values.Select(v => (JsonNode?)JsonValue.Create(v)).ToArray()) });
            }
            else if (key == "with")
            {
                foreach (var raw in values)
                    foreach (var name in ParseWith(raw ?? ""))
                        q.With.Add(name);
            }
        }
        return q;
    }

    /// <summary>Parses the JSON array of a <c>filters</c> parameter.</summary>
    public static List<DalviliaFilter> ParseFilters(string raw)
    {
        JsonNode? node;
        try
        {
            node = JsonNode.Parse(raw);
        }
        catch (JsonException e)
        {
            throw new DalviliaBadRequest("The filters parameter is not valid JSON: " + e.Message);
        }
        if (node is JsonObject single)
            node = new JsonArray(single.DeepClone());
        if (node is not JsonArray array)
            throw new DalviliaBadRequest("The filters parameter must be a JSON array of filter objects");
        var list = new List<DalviliaFilter>();
        foreach (var item in array)
        {
            if (item is not JsonObject f)
                throw new DalviliaBadRequest("Each filter must be an object");
            string? property = Str(f, "property");
            if (string.IsNullOrWhiteSpace(property))
                throw new DalviliaBadRequest("A filter has no property");
            string comparator = (Str(f, "comparator") ?? "=").Trim().ToUpperInvariant();
            comparator = Regex.Replace(comparator, @"\s+", " ");
            if (!Comparators.Contains(comparator))
                throw new DalviliaBadRequest($"Unknown comparator '{comparator}' in the filter on {property}");
            bool hasValue = f.ContainsKey("value");
            if (!hasValue && comparator != "IS" && comparator != "IS NOT")
                throw new DalviliaBadRequest($"The filter on {property} has no value");
            string logical = (Str(f, "logical") ?? "AND").Trim().ToUpperInvariant();
            if (logical != "AND" && logical != "OR")
                throw new DalviliaBadRequest($"Unknown logical '{logical}' in the filter on {property}");
            list.Add(new DalviliaFilter
            {
                Property = property.Trim(),
                Comparator = comparator,
                Value = f["value"]?.DeepClone(),
                Or = logical == "OR",
                Set = Str(f, "set"),
            });
        }
        return list;
    }

    private static IEnumerable<string> ParseWith(string raw)
    {
        raw = raw.Trim();
        if (raw.StartsWith('['))
        {
            JsonNode? node;
            try { node = JsonNode.Parse(raw); }
            catch (JsonException e) { throw new DalviliaBadRequest("The with parameter is not valid JSON: " + e.Message); }
            if (node is not JsonArray arr)
                throw new DalviliaBadRequest("The with parameter must be a JSON array of relation names");
            return arr.Select(n => n?.ToString() ?? "").Where(s => s != "");
        }
        return raw.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    private static string? Str(JsonObject o, string name)
    {
        var n = o[name];
        if (n is JsonValue v)
            return v.TryGetValue(out string? s) ? s : v.ToJsonString();
        return n?.ToJsonString();
    }

    /// <summary>The rows that meet every condition, in their order.</summary>
    public IEnumerable<JsonObject> Apply(IEnumerable<JsonObject> rows) => rows.Where(Matches);

    /// <summary>True when the row meets the conditions.</summary>
    public bool Matches(JsonObject row)
    {
        if (Filters.Count == 0)
            return true;
        // Lists the conditions reach through; each binding picks one element of each.
        var lists = new List<(string Path, JsonArray Array)>();
        foreach (var f in Filters)
        {
            var found = FirstList(row, f.Segments);
            if (found != null && lists.All(l => l.Path != found.Value.Path))
                lists.Add(found.Value);
        }
        foreach (var binding in Bindings(lists, 0, new Dictionary<string, JsonNode?>()))
            if (Evaluate(row, binding))
                return true;
        return false;
    }

    private bool Evaluate(JsonObject row, Dictionary<string, JsonNode?> binding)
    {
        var groups = new List<List<DalviliaFilter>>();
        var bySet = new Dictionary<string, List<DalviliaFilter>>(StringComparer.Ordinal);
        foreach (var f in Filters)
        {
            if (string.IsNullOrEmpty(f.Set))
            {
                groups.Add(new List<DalviliaFilter> { f });
            }
            else
            {
                if (!bySet.TryGetValue(f.Set, out var g))
                {
                    g = new List<DalviliaFilter>();
                    bySet[f.Set] = g;
                    groups.Add(g);
                }
                g.Add(f);
            }
        }
        foreach (var g in groups)
        {
            bool acc = Test(row, g[0], binding);
            for (int i = 1; i < g.Count; i++)
                acc = g[i].Or ? acc || Test(row, g[i], binding) : acc && Test(row, g[i], binding);
            if (!acc)
                return false;
        }
        return true;
    }

    private static IEnumerable<Dictionary<string, JsonNode?>> Bindings(List<(string Path, JsonArray Array)> lists, int index,
        Dictionary<string, JsonNode?> current)
    {
        if (index == lists.Count)
        {
            yield return current;
            yield break;
        }
        var (path, array) = lists[index];
        var elements = array.Count == 0 ? new List<JsonNode?> { null } : array.ToList();
        foreach (var element in elements)
        {
            var next = new Dictionary<string, JsonNode?>(current) { [path] = element };
            foreach (var b in Bindings(lists, index + 1, next))
                yield return b;
        }
    }

    private static (string Path, JsonArray Array)? FirstList(JsonNode? node, string[] segments)
    {
        string prefix = "";
        for (int i = 0; i <= segments.Length; i++)
        {
            if (node is JsonArray arr)
                return (prefix, arr);
            if (i == segments.Length || node is not JsonObject obj)
                return null;
            node = Child(obj, segments[i]);
            prefix = prefix.Length == 0 ? segments[i] : prefix + "." + segments[i];
        }
        return null;
    }

    private static JsonNode? Child(JsonObject obj, string name)
    {
        if (obj.TryGetPropertyValue(name, out var child))
            return child;
        foreach (var (k, v) in obj)
            if (string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                return v;
        return null;
    }

    private static IEnumerable<JsonNode?> Resolve(JsonNode? node, string[] segments, int i, string prefix,
        Dictionary<string, JsonNode?> binding)
    {
        if (node is JsonArray arr)
        {
            if (binding.TryGetValue(prefix, out var bound))
            {
                foreach (var r in Resolve(bound, segments, i, prefix + "[]", binding))
                    yield return r;
            }
            else if (arr.Count == 0)
            {
                yield return null;
            }
            else
            {
                foreach (var element in arr)
                    foreach (var r in Resolve(element, segments, i, prefix + "[]", binding))
                        yield return r;
            }
            yield break;
        }
        if (i == segments.Length)
        {
            yield return node;
            yield break;
        }
        if (node is JsonObject obj)
        {
            string childPrefix = prefix.Length == 0 ? segments[i] : (prefix.EndsWith("[]") ? prefix[..^2] : prefix) + "." + segments[i];
            foreach (var r in Resolve(Child(obj, segments[i]), segments, i + 1, childPrefix, binding))
                yield return r;
            yield break;
        }
        yield return null;
    }

    private static bool Test(JsonObject row, DalviliaFilter f, Dictionary<string, JsonNode?> binding)
    {
        foreach (var candidate in Resolve(row, f.Segments, 0, "", binding))
            if (Compare(Scalar(candidate), f))
                return true;
        return false;
    }

    private static string? Scalar(JsonNode? node)
    {
        if (node == null)
            return null;
        if (node is JsonValue v)
        {
            if (v.GetValueKind() == JsonValueKind.Null)
                return null;
            if (v.TryGetValue(out string? s))
                return s;
            if (v.GetValueKind() == JsonValueKind.True)
                return "1";
            if (v.GetValueKind() == JsonValueKind.False)
                return "0";
            return v.ToJsonString();
        }
        return node.ToJsonString();
    }

    private static bool IsNullValue(JsonNode? value)
    {
        string? s = Scalar(value);
        return s == null || s.Equals("null", StringComparison.OrdinalIgnoreCase);
    }

    private static bool Compare(string? actual, DalviliaFilter f)
    {
        switch (f.Comparator)
        {
            case "IS":
                if (IsNullValue(f.Value)) return actual == null;
                if (string.Equals(Scalar(f.Value), "NOT NULL", StringComparison.OrdinalIgnoreCase)) return actual != null;
                return actual != null && Same(actual, Scalar(f.Value)!);
            case "IS NOT":
                if (IsNullValue(f.Value)) return actual != null;
                return actual == null || !Same(actual, Scalar(f.Value)!);
            case "=":
                if (f.Value == null || Scalar(f.Value) == null) return actual == null;
                return actual != null && Same(actual, Scalar(f.Value)!);
            case "!=":
            case "<>":
                if (f.Value == null || Scalar(f.Value) == null) return actual != null;
                return actual != null && !Same(actual, Scalar(f.Value)!);
            case ">": return actual != null && Order(actual, Scalar(f.Value)) > 0;
            case ">=": return actual != null && Order(actual, Scalar(f.Value)) >= 0;
            case "<": return actual != null && Order(actual, Scalar(f.Value)) < 0;
            case "<=": return actual != null && Order(actual, Scalar(f.Value)) <= 0;
            case "LIKE": return actual != null && Like(actual, Scalar(f.Value) ?? "");
            case "NOT LIKE": return actual != null && !Like(actual, Scalar(f.Value) ?? "");
            case "IN": return actual != null && Members(f.Value).Any(m => Same(actual, m));
            case "NOT IN": return actual != null && !Members(f.Value).Any(m => Same(actual, m));
        }
        return false;
    }

    private static IEnumerable<string> Members(JsonNode? value)
    {
        if (value is JsonArray arr)
            return arr.Select(Scalar).Where(s => s != null)!;
        string? s = Scalar(value);
        return s == null ? Array.Empty<string>() : s.Split(',', StringSplitOptions.TrimEntries);
    }

    private static bool Number(string s, out decimal d) =>
        decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);

    private static bool Same(string a, string b)
    {
        if (Number(a, out var x) && Number(b, out var y))
            return x == y;
        return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    private static int Order(string a, string? b)
    {
        if (b == null)
            return 0;
        if (Number(a, out var x) && Number(b, out var y))
            return x.CompareTo(y);
        return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }

    private static bool Like(string actual, string pattern)
    {
        var sb = new StringBuilder("^");
        foreach (char c in pattern)
            sb.Append(c switch { '%' => ".*", '_' => ".", _ => Regex.Escape(c.ToString()) });
        sb.Append('$');
        return Regex.IsMatch(actual, sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
    }
}
