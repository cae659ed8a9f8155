// Stands in for the back-office services the app talks to: the licence service
// (CheckPoint.LicenseRestClient). This stand-in knows no licence key and no licence QR code, so it
// refuses every validation, as the real service does for a key it does not know. Nothing passes.
//
//   POST /licenseapi/api/v1/license/validate
//        {"Token":password,"AppID":"7","AppVersion":"1.0","LicenseKey":K,"DeviceID":D,
//         "DeviceFriendlyName":N}
//   POST /licenseapi/api/v1/license/validateQR
//        {"AppID":"7","AppVersion":"1.0","LicenseQR":Q,"DeviceID":D,"DeviceFriendlyName":N}
//   -> 200 {"ValidationResult":{"ResultCode":5,"Message":"..."},"LicenseID":null,
//           "LicenseName":null,...,"ModuleConfigurations":[]}
//      ResultCode is the app's LicenseValidation enum as a number: 3 Error (no key / bad
//      request fields), 5 UnknownLicense (a key or code it does not know). Never 0 or 1.
//   A body that is not a JSON object -> 400.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BackOffice;

public static class LicenseApi
{
    /// <summary>LicenseValidation values (CheckPoint/BOSearchClient.cs) this service answers with.</summary>
    private const int ResultError = 3;
    private const int ResultUnknownLicense = 5;

    private static readonly JsonSerializerOptions WriteOptions = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void MapLicense(this IEndpointRouteBuilder app)
    {
        app.MapPost("/licenseapi/api/v1/license/validate", async (HttpRequest request) =>
        {
            var body = await ReadBody(request);
            if (body == null)
                return Results.BadRequest(new { Message = "The request body must be a JSON object" });
            string? key = Field(body, "LicenseKey");
            string? appId = Field(body, "AppID");
            if (string.IsNullOrWhiteSpace(appId))
                return Refusal(ResultError, "AppID is missing");
            if (string.IsNullOrWhiteSpace(key))
                return Refusal(ResultError, "No licence key was given");
            if (string.IsNullOrWhiteSpace(Field(body, "DeviceID")))
                return Refusal(ResultError, "DeviceID is missing");
            return Refusal(ResultUnknownLicense, $"The licence key '{key}' is not known");
        });

        app.MapPost("/licenseapi/api/v1/license/validateQR", async (HttpRequest request) =>
        {
            var body = await ReadBody(request);
            if (body == null)
                return Results.BadRequest(new { Message = "The request body must be a JSON object" });
            string? code = Field(body, "LicenseQR");
            if (string.IsNullOrWhiteSpace(Field(body, "AppID")))
                return Refusal(ResultError, "AppID is missing");
            if (string.IsNullOrWhiteSpace(code))
                return Refusal(ResultError, "No licence code was given");
            return Refusal(ResultUnknownLicense, "The licence code is not known");
        });
    }

    private static IResult Refusal(int resultCode, string message)
    {
        var answer = new JsonObject
        {
            ["ValidationResult"] = new JsonObject { ["ResultCode"] = resultCode, ["Message"] = message },
            ["LicenseID"] = null,
            ["LicenseName"] = null,
            ["LogoURL"] = null,
            ["CustomerName"] = null,
            ["ApplicationName"] = null,
            ["ApplicationNumber"] = null,
            ["Version"] = null,
            ["ModuleConfigurations"] = new JsonArray(),
        };
        return Results.Content(answer.ToJsonString(WriteOptions), "application/json; charset=utf-8", statusCode: 200);
    }

    private static async Task<JsonObject?> ReadBody(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        string text = await reader.ReadToEndAsync();
        try { return JsonNode.Parse(text) as JsonObject; }
        catch (JsonException) { return null; }
    }

    /// <summary>A member by name, case-insensitive (the client sends PascalCase).</summary>
    private static string? Field(JsonObject body, string name)
    {
        foreach (var (k, v) in body)
            if (string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                return v is JsonValue jv && jv.TryGetValue(out string? s) ? s : v?.ToJsonString();
        return null;
    }
}
