// Stands in for the back-office services the app talks to: the Dalvilia POS API. This file maps
// the part and holds what every Dalvilia endpoint shares (Bearer check, JSON answers, errors,
// query helpers). The endpoints live in DalviliaApi.*.cs, one file per area.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BackOffice;

/// <summary>
/// Marks a <c>static void Name(RouteGroupBuilder api, DalviliaState state)</c> method of
/// <see cref="DalviliaApi"/> that maps endpoints; <see cref="DalviliaApi.MapDalvilia"/> finds and
/// calls every one, so a new area is just a new DalviliaApi.Area.cs file. Routes mapped on
/// <c>api</c> require an issued, unexpired Bearer token.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class DalviliaPartAttribute : Attribute;

/// <summary>The Dalvilia POS API stand-in (see DalviliaApi.Auth.cs for the list of endpoints).</summary>
public static partial class DalviliaApi
{
    private const string CallerKey = "Dalvilia.Caller";

    /// <summary>Maps POST /auth/token and every [DalviliaPart] (behind the Bearer check).</summary>
    public static void MapDalvilia(this IEndpointRouteBuilder app, DalviliaState state)
    {
        MapToken(app, state);

        var api = app.MapGroup("").AddEndpointFilter(async (context, next) =>
        {
            var http = context.HttpContext;
            string? version = http.Request.Headers["Wm-Api-Version"];
            if (!string.IsNullOrEmpty(version) && version != "3")
                return Error(400, "unsupported_api_version", $"API version {version} is not served here; use Wm-Api-Version: 3");

            string? header = http.Request.Headers.Authorization;
            string? token = null;
            if (header != null && header.StartsWith("Bearer", StringComparison.OrdinalIgnoreCase))
                token = header.Substring(6).Trim();
            var caller = state.Authenticate(token, out string why);
            if (caller == null)
            {
                http.Response.Headers.WWWAuthenticate = $"Bearer error=\"invalid_token\", error_description=\"{why}\"";
                return Error(401, "invalid_token", why);
            }
            http.Items[CallerKey] = caller;
            try
            {
                return await next(context);
            }
            catch (DalviliaBadRequest e)
            {
                return Error(400, "bad_request", e.Message);
            }
        });

        var parts = typeof(DalviliaApi).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(m => m.GetCustomAttribute<DalviliaPartAttribute>() != null)
            .OrderBy(m => m.Name, StringComparer.Ordinal);
        foreach (var part in parts)
            part.Invoke(null, new object[] { api, state });
    }

    /// <summary>The master user (or sub-user) behind the request's token.</summary>
    public static DalviliaCaller Caller(HttpContext http) =>
        http.Items[CallerKey] as DalviliaCaller ?? throw new InvalidOperationException("Dalvilia endpoint mapped outside the api group");

    /// <summary>A 200 JSON answer written the API's way (snake_case, nulls kept).</summary>
    public static IResult Ok(object? body) => Answer(200, body);

    /// <summary>A JSON answer with the given status.</summary>
    public static IResult Answer(int status, object? body)
    {
        string json = body switch
        {
            null => "null",
            JsonNode node => node.ToJsonString(DalviliaState.Json),
            _ => JsonSerializer.Serialize(body, body.GetType(), DalviliaState.Json),
        };
        return Results.Content(json, "application/json; charset=utf-8", statusCode: status);
    }

    /// <summary>An error answer: <c>{"status":N,"error":"code","message":"..."}</c>.</summary>
    public static IResult Error(int status, string error, string message) =>
        Answer(status, new JsonObject { ["status"] = status, ["error"] = error, ["message"] = message });

    /// <summary>Applies the request's filters to <paramref name="rows"/> and answers the list.</summary>
    public static IResult FilteredList(HttpRequest request, IEnumerable<JsonObject> rows)
    {
        var query = DalviliaQuery.Parse(request);
        return Ok(new JsonArray(query.Apply(rows).Select(r => (JsonNode)r).ToArray()));
    }

    /// <summary>The request body as a JSON object; throws <see cref="DalviliaBadRequest"/> otherwise.</summary>
    public static async Task<JsonObject> ReadObject(HttpRequest request)
    {
        string text;
        using (var reader = new StreamReader(request.Body))
            text = await reader.ReadToEndAsync();
        try
        {
            return JsonNode.Parse(text) as JsonObject ?? throw new DalviliaBadRequest("The body must be a JSON object");
        }
        catch (JsonException e)
        {
            throw new DalviliaBadRequest("The body is not valid JSON: " + e.Message);
        }
    }

    /// <summary>A string member of a body ("1", 1 and true all read as text).</summary>
    public static string? Text(JsonObject obj, string name)
    {
        var n = obj[name];
        if (n is JsonValue v)
        {
            if (v.TryGetValue(out string? s)) return s;
            return v.GetValueKind() switch
            {
                JsonValueKind.True => "1",
                JsonValueKind.False => "0",
                JsonValueKind.Null => null,
                _ => v.ToJsonString(),
            };
        }
        return n?.ToJsonString();
    }
}
