// Stands in for the inter-store transfers service (https://s01.transfers.example/callback/api/v1)
// that Utilities.StoreTransfersClient calls. State lives in memory, fresh per MapTransfers call,
// seeded from Seed/transfers.json.
//
// No authentication (the client sends none). Only HTTP 200 means success to the client; its
// message on failure is the reason phrase, so errors here are 400 Bad Request, 404 Not Found and
// 409 Conflict, with {"ERROR":"<text>"} as body.
//
// A transfer  = {"GUID","sendingStore","receivingStore","masteruserID","jsonMessage","Status"}
// A request   = {"GUID","sendingStore","requestingStore","masteruserID","jsonMessage","Status"}
// jsonMessage is Base64 of the UTF-8 JSON of the app's ItemCount; it is stored as it came (it must
// decode to a JSON object) and never rewritten, so a status change shows only in the outer Status.
// Property names are read case-insensitively; Status may be a number or a numeric string.
//
// Transfer status: 0 sent (in transit), 1 accepted. Request status: 0 new, 1 sent, 2 picking,
// 3 ready for pick-up, 4 closed. Statuses only move forward (the same value again is accepted).
//
//   POST   /callback/api/v1/transfers                body: transfer. GUID, masteruserID,
//          sendingStore, receivingStore (different stores) and jsonMessage required. A GUID
//          still in transit (0) is replaced; an accepted one gives 409.             -> the transfer
//   PUT    /callback/api/v1/transfers/update         body: {"GUID","Status"} (other fields ignored)
//                                                    404 unknown GUID, 409 backwards/unknown status
//   DELETE /callback/api/v1/transfers/{GUID}         404 unknown GUID
//   GET    /callback/api/v1/transfers?masteruserid=M&receivingstore=S
//          -> [transfer] for M to S still in transit (Status 0), oldest first
//   GET    /callback/api/v1/transfersout?masteruserid=M&sendingstore=S
//          -> [transfer] for M from S still in transit (Status 0), oldest first
//   POST   /callback/api/v1/transferrequests         body: request. GUID, masteruserID,
//          sendingStore (the store asked to send), requestingStore (different) and jsonMessage
//          required. A GUID with Status <= 1 is replaced (a re-send); a later one gives 409.
//   PUT    /callback/api/v1/transferrequests/update  body: {"GUID","Status"}; as for transfers
//   DELETE /callback/api/v1/transferrequests/{GUID}  404 unknown GUID
//   GET    /callback/api/v1/transferrequests?masteruserid=M&sendingstore=S
//          -> [request] asked of S that are not closed (Status < 4), oldest first
//   GET    /callback/api/v1/transferrequestsout?masteruserid=M&requestingstore=S
//          -> [request] made by S, closed ones included, oldest first
// The GET routes need both query parameters (400 without them).
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace BackOffice;

public static class TransfersApi
{
    const string Base = "/callback/api/v1";

    /// <summary>
    /// Maps the transfers service onto one fresh state loaded from seedDir/transfers.json.
    /// </summary>
    public static void MapTransfers(this IEndpointRouteBuilder app, string seedDir)
    {
        var state = new State(Path.Combine(seedDir, "transfers.json"));
        var transfers = state.Transfers;
        var requests = state.Requests;

        app.MapPost(Base + "/transfers", (HttpContext ctx) => state.Run(ctx, body => state.Post(transfers, body)));
        app.MapPut(Base + "/transfers/update", (HttpContext ctx) => state.Run(ctx, body => state.Update(transfers, body)));
        app.MapDelete(Base + "/transfers/{guid}", (HttpContext ctx) => state.Run(ctx, _ => state.Delete(transfers, (string)ctx.Request.RouteValues["guid"]!)));
        app.MapGet(Base + "/transfers", (HttpContext ctx) => state.Run(ctx, _ => state.List(transfers, ctx.Request.Query, "receivingstore", m => m.Status == 0)));
        app.MapGet(Base + "/transfersout", (HttpContext ctx) => state.Run(ctx, _ => state.List(transfers, ctx.Request.Query, "sendingstore", m => m.Status == 0)));

        app.MapPost(Base + "/transferrequests", (HttpContext ctx) => state.Run(ctx, body => state.Post(requests, body)));
        app.MapPut(Base + "/transferrequests/update", (HttpContext ctx) => state.Run(ctx, body => state.Update(requests, body)));
        app.MapDelete(Base + "/transferrequests/{guid}", (HttpContext ctx) => state.Run(ctx, _ => state.Delete(requests, (string)ctx.Request.RouteValues["guid"]!)));
        app.MapGet(Base + "/transferrequests", (HttpContext ctx) => state.Run(ctx, _ => state.List(requests, ctx.Request.Query, "sendingstore", m => m.Status < 4)));
        app.MapGet(Base + "/transferrequestsout", (HttpContext ctx) => state.Run(ctx, _ => state.List(requests, ctx.Request.Query, "requestingstore", m => true)));
    }

    static readonly JsonSerializerOptions sJson = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    sealed record Reply(int Status, string Body);

    sealed class Message
    {
        public string Guid = "", SendingStore = "", OtherStore = "", MasterUser = "", JsonMessage = "";
        public int Status;
        public long Seq;
    }

    /// <summary>
    /// One kind of message: transfers (other store = receivingStore, last status 1) or requests
    /// (other store = requestingStore, last status 4).
    /// </summary>
    sealed class Kind
    {
        public string Name = "", OtherStoreField = "";
        public int MaxStatus, ReplaceUpTo;
        public Dictionary<string, Message> Messages = new(StringComparer.OrdinalIgnoreCase);
    }

    sealed class State
    {
        readonly object mLock = new();
        long mSeq;
        public readonly Kind Transfers = new() { Name = "transfer", OtherStoreField = "receivingStore", MaxStatus = 1, ReplaceUpTo = 0 };
        public readonly Kind Requests = new() { Name = "transfer request", OtherStoreField = "requestingStore", MaxStatus = 4, ReplaceUpTo = 1 };

        public State(string seedFile)
        {
            if (!File.Exists(seedFile)) return;
            var seed = JsonNode.Parse(File.ReadAllText(seedFile)) as JsonObject;
            if (seed == null) return;
            foreach (var (kind, key) in new[] { (Transfers, "transfers"), (Requests, "requests") })
                foreach (var node in seed[key] as JsonArray ?? new JsonArray())
                {
                    var o = node!.AsObject();
                    // A seed entry may give the ItemCount itself as "count"; it is encoded as the client would.
                    if (o["count"] is JsonNode count)
                        o["jsonMessage"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(count.ToJsonString()));
                    var reply = Post(kind, o.ToJsonString());
                    if (reply.Status != 200) throw new InvalidDataException($"transfers.json: {key}: {reply.Body}");
                }
        }

        public async Task Run(HttpContext ctx, Func<string, Reply> action)
        {
            string body = "";
            if (ctx.Request.ContentLength != 0 && (HttpMethods.IsPost(ctx.Request.Method) || HttpMethods.IsPut(ctx.Request.Method)))
            {
                using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
                body = await reader.ReadToEndAsync();
            }
            Reply reply;
            lock (mLock)
            {
                reply = action(body);
            }
            ctx.Response.StatusCode = reply.Status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(reply.Body, Encoding.UTF8);
        }

        public Reply Post(Kind kind, string body)
        {
            if (Parse(body) is not JsonObject o) return Fail(400, "The body must be a JSON object");
            var m = new Message
            {
                Guid = S(o, "GUID"), SendingStore = S(o, "sendingStore"), OtherStore = S(o, kind.OtherStoreField),
                MasterUser = S(o, "masteruserID"), JsonMessage = S(o, "jsonMessage")
            };
            var missing = new[] { ("GUID", m.Guid), ("masteruserID", m.MasterUser), ("sendingStore", m.SendingStore), (kind.OtherStoreField, m.OtherStore), ("jsonMessage", m.JsonMessage) }
                .Where(f => f.Item2 == "").Select(f => f.Item1).ToList();
            if (missing.Count > 0) return Fail(400, "Missing " + string.Join(", ", missing));
            if (m.SendingStore == m.OtherStore) return Fail(400, $"sendingStore and {kind.OtherStoreField} are the same store");
            if (!TryStatus(o, out m.Status) || m.Status < 0 || m.Status > kind.MaxStatus) return Fail(400, "Bad Status");
            if (!ValidPayload(m.JsonMessage)) return Fail(400, "jsonMessage is not Base64 of a JSON object");
            if (kind.Messages.TryGetValue(m.Guid, out var old))
            {
                if (old.Status > kind.ReplaceUpTo) return Fail(409, $"The {kind.Name} {m.Guid} exists and has status {old.Status}");
                m.Seq = old.Seq;
            }
            else
            {
                m.Seq = ++mSeq;
            }
            kind.Messages[m.Guid] = m;
            return new Reply(200, Json(ToJson(kind, m)));
        }

        public Reply Update(Kind kind, string body)
        {
            if (Parse(body) is not JsonObject o) return Fail(400, "The body must be a JSON object");
            string guid = S(o, "GUID");
            if (guid == "") return Fail(400, "Missing GUID");
            if (!kind.Messages.TryGetValue(guid, out var m)) return Fail(404, $"No {kind.Name} {guid}");
            if (!TryStatus(o, out int status) || status < 0 || status > kind.MaxStatus) return Fail(400, "Bad Status");
            if (status < m.Status) return Fail(409, $"The {kind.Name} {guid} has status {m.Status} and cannot go back to {status}");
            m.Status = status;
            return new Reply(200, Json(ToJson(kind, m)));
        }

        public Reply Delete(Kind kind, string guid)
        {
            if (!kind.Messages.Remove(guid)) return Fail(404, $"No {kind.Name} {guid}");
            return new Reply(200, "{}");
        }

        public Reply List(Kind kind, IQueryCollection query, string storeParam, Func<Message, bool> filter)
        {
            string master = query["masteruserid"].LastOrDefault() ?? "", store = query[storeParam].LastOrDefault() ?? "";
            if (master == "" || store == "") return Fail(400, $"masteruserid and {storeParam} are required");
            bool ownStoreIsSender = storeParam == "sendingstore";
            var rows = kind.Messages.Values
                .Where(m => m.MasterUser == master && (ownStoreIsSender ? m.SendingStore : m.OtherStore) == store && filter(m))
                .OrderBy(m => m.Seq)
                .Select(m => (JsonNode)ToJson(kind, m));
            return new Reply(200, Json(new JsonArray(rows.ToArray())));
        }

        static JsonObject ToJson(Kind kind, Message m) => new()
        {
            ["GUID"] = m.Guid, ["sendingStore"] = m.SendingStore, [kind.OtherStoreField] = m.OtherStore,
            ["masteruserID"] = m.MasterUser, ["jsonMessage"] = m.JsonMessage, ["Status"] = m.Status
        };
    }

    static Reply Fail(int status, string message) => new(status, Json(new JsonObject { ["ERROR"] = message }));
    static string Json(JsonNode node) => node.ToJsonString(sJson);

    static JsonNode? Parse(string body)
    {
        try { return JsonNode.Parse(body); }
        catch (JsonException) { return null; }
    }

    static bool ValidPayload(string base64)
    {
        try
        {
            return JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64))) is JsonObject;
        }
        catch (Exception e) when (e is FormatException or JsonException)
        {
            return false;
        }
    }

    static bool TryStatus(JsonObject o, out int status)
    {
        status = 0;
        var v = Get(o, "Status");
        if (v == null) return true;
        if (v.GetValueKind() == JsonValueKind.Number) return v.AsValue().TryGetValue(out status);
        return v.GetValueKind() == JsonValueKind.String && int.TryParse(v.GetValue<string>(), out status);
    }

    static JsonNode? Get(JsonObject o, string key) =>
        o.FirstOrDefault(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)).Value;

    static string S(JsonObject o, string key)
    {
        var v = Get(o, key);
        if (v == null) return "";
        return (v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString()).Trim();
    }
}
