// Stands in for the back-office services the app talks to: the Dalvilia POS API's ticket
// endpoints (TicketsClient): events, sessions, ticket types, tickets, counts and check-in.
//
//   GET /ticket_events?filters=[...]   -> [TicketEvent{id,name,description,start_date,end_date
//                                         (Unix s or null),allow_rejoin,sessions:[Session{id,
//                                         ticket_event_id,name,sequence_number,start_date,
//                                         end_date,is_active}]}]
//   GET /ticket_events/{id}            -> one event
//   GET /ticket_types?filter-ticket_event_id=E
//                                      -> [TicketType{id,product_id,ticket_event_id,name,
//                                         max_tickets_count,expire_interval (s),allow_all_sessions,
//                                         product:{id,name,sku,description,image,type_id,
//                                         product_data:[{type_id "523",retail_price (cents),..}],
//                                         product_categories:[ids],shops:[ids],product_variants:
//                                         [{id,product_variant_name,sku,product_data}]},
//                                         event:TicketEvent}]
//   GET /tickets/{id}                  -> Ticket{id,order_id,order_line_item_id,
//                                         ticket_event_session_id,ticket_event_id,ticket_type_id,
//                                         product_id,product_variant_id,is_active ("1" = checked
//                                         in),expire_time (Unix s),email,session|null,type:
//                                         TicketType (with product and event),product_variant|null}
//                                         404 when unknown.
//   GET /tickets?filter-order_id=O | ?filters=[{"property":"type.ticket_event_id",..},
//                                    {"property":"email","comparator":"LIKE",..}]
//                                      -> [Ticket]
//   GET /count/tickets?filter-...|filters=[...]   -> {"count":"N"} (same filters as /tickets;
//                                         sold = all tickets, scanned = is_active "1")
//   PATCH /tickets/{id}  {"is_active":"1"}         -> 200 the updated Ticket; only is_active
//                                         ("0"/"1") and email may change (else 400); 404 unknown.
using System.Text.Json.Nodes;

namespace BackOffice;

public static partial class DalviliaApi
{
    [DalviliaPart]
    private static void MapTickets(RouteGroupBuilder api, DalviliaState state)
    {
        api.MapGet("/ticket_events", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.TicketEvents.Select(TicketEventView).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/ticket_events/{id}", (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            lock (state.Sync)
            {
                var ev = caller.Account.TicketEvents.FirstOrDefault(e => e.Id == id);
                return ev == null ? Error(404, "not_found", $"Ticket event {id} not found") : Ok(TicketEventView(ev));
            }
        });

        api.MapGet("/ticket_types", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.TicketTypes.Select(t => TicketTypeView(caller.Account, t)).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/tickets", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.Tickets.Select(t => TicketView(caller.Account, t)).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/tickets/{id}", (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            lock (state.Sync)
            {
                var ticket = caller.Account.Tickets.FirstOrDefault(t => t.Id == id);
                return ticket == null ? Error(404, "not_found", $"Ticket {id} not found") : Ok(TicketView(caller.Account, ticket));
            }
        });

        api.MapGet("/count/tickets", (HttpContext http) =>
        {
            var caller = Caller(http);
            var query = DalviliaQuery.Parse(http.Request);
            int count;
            lock (state.Sync)
                count = query.Apply(caller.Account.Tickets.Select(t => TicketView(caller.Account, t))).Count();
            return Ok(new JsonObject { ["count"] = count.ToString(System.Globalization.CultureInfo.InvariantCulture) });
        });

        api.MapPatch("/tickets/{id}", async (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            var body = await ReadObject(http.Request);
            foreach (var (key, _) in body)
                if (key != "is_active" && key != "email")
                    return Error(400, "bad_request", $"Field {key} of a ticket cannot be changed");
            string? isActive = body.ContainsKey("is_active") ? Text(body, "is_active") : null;
            if (body.ContainsKey("is_active") && isActive != "0" && isActive != "1")
                return Error(400, "bad_request", "is_active must be \"0\" or \"1\"");
            lock (state.Sync)
            {
                var ticket = caller.Account.Tickets.FirstOrDefault(t => t.Id == id);
                if (ticket == null)
                    return Error(404, "not_found", $"Ticket {id} not found");
                if (isActive != null)
                    ticket.IsActive = isActive;
                if (body.ContainsKey("email"))
                    ticket.Email = Text(body, "email");
                return Ok(TicketView(caller.Account, ticket));
            }
        });
    }

    /// <summary>An event with its sessions.</summary>
    public static JsonObject TicketEventView(DvTicketEvent ev)
    {
        var node = DalviliaState.ToNode(ev);
        if (node["sessions"] is JsonArray sessions)
            foreach (var s in sessions.OfType<JsonObject>())
                s["ticket_event_id"] ??= ev.Id;
        return node;
    }

    /// <summary>A ticket type with its product (prices, variants) and event embedded.</summary>
    public static JsonObject TicketTypeView(DvAccount account, DvTicketType type)
    {
        var node = DalviliaState.ToNode(type);
        var product = account.Products.FirstOrDefault(p => p.Id == type.ProductId);
        node["product"] = product == null ? null : TicketProductView(product);
        var ev = account.TicketEvents.FirstOrDefault(e => e.Id == type.TicketEventId);
        node["event"] = ev == null ? null : TicketEventView(ev);
        return node;
    }

    /// <summary>A product as ticket types embed it (categories and shops as id lists).</summary>
    public static JsonObject TicketProductView(DvProduct product)
    {
        var node = DalviliaState.ToNode(product);
        node["supplier"] = null;
        // A ticket product without variants carries none, as the ticket type page reads it.
        if (product.ProductVariants.Count == 0) node["product_variants"] = null;
        return node;
    }

    /// <summary>A ticket with its session, type (product, event) and variant embedded.</summary>
    public static JsonObject TicketView(DvAccount account, DvTicket ticket)
    {
        var node = DalviliaState.ToNode(ticket);
        var type = account.TicketTypes.FirstOrDefault(t => t.Id == ticket.TicketTypeId);
        var ev = account.TicketEvents.FirstOrDefault(e => e.Id == (ticket.TicketEventId ?? type?.TicketEventId));
        var session = ev?.Sessions.FirstOrDefault(s => s.Id == ticket.TicketEventSessionId);
        JsonObject? sessionNode = null;
        if (session != null)
        {
            sessionNode = DalviliaState.ToNode(session);
            sessionNode["ticket_event_id"] ??= ev!.Id;
        }
        node["session"] = sessionNode;
        node["type"] = type == null ? null : TicketTypeView(account, type);
        JsonObject? variantNode = null;
        if (ticket.ProductVariantId != null)
        {
            var variant = account.Products.SelectMany(p => p.ProductVariants).FirstOrDefault(v => v.Id == ticket.ProductVariantId);
            if (variant != null)
                variantNode = DalviliaState.ToNode(variant);
        }
        node["product_variant"] = variantNode;
        return node;
    }
}
