// Stands in for the back-office services the app talks to. Seed files give times relative to the
// moment the server starts, so "the last 7 days" always holds data; this turns them into
// Unix seconds.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace BackOffice;

/// <summary>
/// Relative seed times. A string value that starts with "@" is replaced, when the seed is
/// loaded, by Unix seconds (as a string):
/// <list type="bullet">
/// <item><c>@-3d 14:30</c>: three days before today, 14:30 local time in the zone given;</item>
/// <item><c>@+30d</c>, <c>@0d</c>: that day at 00:00 local time;</item>
/// <item><c>@now</c>, <c>@now-2h</c>, <c>@now+45m</c>, <c>@now-90s</c>, <c>@now-3d</c>: relative to the start moment.</item>
/// </list>
/// Any other string is left alone.
/// </summary>
public static partial class SeedTime
{
    [GeneratedRegex(@"^@(?<d>[+-]?\d+)d(?:\s+(?<h>\d{1,2}):(?<m>\d{2}))?$")]
    private static partial Regex DayPattern();

    [GeneratedRegex(@"^@now(?:(?<n>[+-]\d+)(?<u>[smhd]))?$")]
    private static partial Regex NowPattern();

    /// <summary>Finds an IANA (or Windows) zone id, falling back to UTC when this machine lacks it.</summary>
    public static TimeZoneInfo Zone(string? id)
    {
        if (string.IsNullOrEmpty(id))
            return TimeZoneInfo.Utc;
        try { return TimeZoneInfo.FindSystemTimeZoneById(id); }
        catch (Exception) { return TimeZoneInfo.Utc; }
    }

    /// <summary>True when <paramref name="spec"/> is a relative seed time.</summary>
    public static bool IsRelative(string? spec) => spec != null && spec.StartsWith('@')
        && (DayPattern().IsMatch(spec) || NowPattern().IsMatch(spec));

    /// <summary>Unix seconds for a relative seed time, seen from <paramref name="now"/> in <paramref name="zone"/>.</summary>
    public static long Resolve(string spec, TimeZoneInfo zone, DateTimeOffset now)
    {
        var m = DayPattern().Match(spec);
        if (m.Success)
        {
            int days = int.Parse(m.Groups["d"].Value, CultureInfo.InvariantCulture);
            int hour = m.Groups["h"].Success ? int.Parse(m.Groups["h"].Value, CultureInfo.InvariantCulture) : 0;
            int minute = m.Groups["m"].Success ? int.Parse(m.Groups["m"].Value, CultureInfo.InvariantCulture) : 0;
            DateTime localToday = TimeZoneInfo.ConvertTime(now, zone).Date;
            DateTime local = localToday.AddDays(days).AddHours(hour).AddMinutes(minute);
            if (zone.IsInvalidTime(local))
                local = local.AddHours(1);
            var offset = zone.GetUtcOffset(local);
            return new DateTimeOffset(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), offset).ToUnixTimeSeconds();
        }
        m = NowPattern().Match(spec);
        if (m.Success)
        {
            long t = now.ToUnixTimeSeconds();
            if (m.Groups["n"].Success)
            {
                long n = long.Parse(m.Groups["n"].Value, CultureInfo.InvariantCulture);
                t += m.Groups["u"].Value switch { "s" => n, "m" => n * 60, "h" => n * 3600, _ => n * 86400 };
            }
            return t;
        }
        throw new FormatException("Not a relative seed time: " + spec);
    }

    /// <summary>
    /// Replaces, in place, every relative time string in <paramref name="node"/> by Unix seconds.
    /// An object with a "timezone" string member switches the zone for itself and what it holds.
    /// </summary>
    public static void ResolveAll(JsonNode? node, TimeZoneInfo zone, DateTimeOffset now)
    {
        switch (node)
        {
            case JsonObject obj:
                if (obj["timezone"] is JsonValue tzValue && tzValue.TryGetValue(out string? tzId) && !string.IsNullOrEmpty(tzId))
                    zone = Zone(tzId);
                foreach (var key in obj.Select(p => p.Key).ToList())
                {
                    var child = obj[key];
                    if (child is JsonValue v && v.TryGetValue(out string? s) && IsRelative(s))
                        obj[key] = Resolve(s!, zone, now).ToString(CultureInfo.InvariantCulture);
                    else
                        ResolveAll(child, zone, now);
                }
                break;
            case JsonArray arr:
                for (int i = 0; i < arr.Count; i++)
                {
                    var child = arr[i];
                    if (child is JsonValue v && v.TryGetValue(out string? s) && IsRelative(s))
                        arr[i] = Resolve(s!, zone, now).ToString(CultureInfo.InvariantCulture);
                    else
                        ResolveAll(child, zone, now);
                }
                break;
        }
    }
}
