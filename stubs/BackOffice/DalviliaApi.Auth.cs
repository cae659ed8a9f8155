// Stands in for the back-office services the app talks to: the Dalvilia POS API's token
// endpoint and the account endpoints the sign-in flow reads.
//
// ENDPOINTS OF THE DALVILIA STAND-IN (base = TestServerAddress / ItemServerAddress)
// Every request may send "Wm-Api-Version: 3" (another version is refused with 400). Every path
// except POST /auth/token needs "Authorization: Bearer <access_token>" of an issued, unexpired
// token (else 401 {"status":401,"error":"invalid_token","message":...}). Answers are JSON, with
// every value a string ("id":"11") unless noted; lists are JSON arrays. A list endpoint takes
//   filters=[{"property":"a.b","value":"v","comparator":"=","logical":"AND","set":"s"},...]
//     comparators = != <> > >= < <= LIKE (% _) NOT LIKE IS (null) IS NOT IN NOT IN;
//     same "set" joined by each "logical" in order, sets AND-ed; dotted paths reach embedded
//     objects and lists (see DalviliaQuery); a bad filter gives 400.
//   filter-<property>=<value>   (equality; repeated = IN), all AND-ed with "filters".
//
// Sign-in flow (the clients DalviliaLicenseRestClient and UserClient use these):
//   POST /auth/token
//     body (JSON, or form fields): {"grant_type":"password","client_id":"YOUR_CLIENT_ID",
//       "client_secret":"YOUR_CLIENT_SECRET"|"YOUR_TEST_CLIENT_SECRET","username":U,"password":P,
//       "identifier":null|MASTER}  - master user: username = master login name, identifier null;
//       sub-user: username = sub-user's username, identifier = master login name (or
//       master_user_id = master id).
//     or {"grant_type":"refresh_token","client_id":..,"client_secret":..,"refresh_token":R}
//       (a refresh token is good once; the old access token dies with it).
//     200 {"token_type":"Bearer","expires_in":"3600","access_token":..,"refresh_token":..}
//     400 {"error":"invalid_grant","error_description":..} wrong user/password/refresh token,
//     400 invalid_request / unsupported_grant_type, 401 invalid_client (unknown client or secret).
//   GET /master_users            -> [Masteruser]  one row: the caller's master user
//                                   {id,email,company_name,language,price_region_id,identifier,
//                                    currency,country_code,...}
//   GET /configurations          -> [{id,label,identifier,value,is_internal,is_multi,update_time,
//                                     default_value,comment,configuration_value_type}]
//   GET /shops                   -> [{id,name,price_region_id,stock_location_id,address,zipcode,
//                                     city,country,timezone (IANA id, e.g. "Europe/Oslo"),image,
//                                     create_time,registers:[..]}]
//                                   A sub-user gets only the shops it is limited to (its user
//                                   record's "shops"; none listed = all). This is ValidateDalvilia's
//                                   List<Store>.
//   GET /shops/{id}              -> one shop, 404 when the caller may not see it
//   GET /entity_types            -> [{id,context,label,description,parent}]  system-wide; the app
//                                   keys them "context.label", e.g.
//                                   "StockEvent.StockEvent" + "." + "CountStockEvent" -> "102".
//                                   (filter-context=... narrows)
//   GET /users                   -> [User] {id,role_id,type_id,email,full_name,pincode,image,
//                                   address,zip_code,city,country,language,login_sku,user_number,
//                                   active ("1"/"0"),self_checkout,shops:[shop ids] (empty = all
//                                   shops),username (back-office login of a sub-user, else null)}
//                                   type_id: 793 POS user, 1020 POS manager, 1021 back-office
//                                   sub-user. Never carries a password.
//   GET /users?username=NAME     -> the same list narrowed to that username (case-insensitive);
//                                   UserClient.getUser(SubUserName) takes its first row.
//   GET /users/{id}              -> one user, 404 if unknown
//
// Other areas: DalviliaApi.Stock.cs (/stock_locations, /stock_events), DalviliaApi.Sales.cs
// (/turnover), DalviliaApi.Tickets.cs (/ticket_events, /ticket_types, /tickets, /count/tickets),
// DalviliaApi.Products.cs (/products, /deleted_products, /stock, /reason_codes),
// DalviliaApi.Counts.cs (POST /stock_events, /stock_counts, /recommended_counts),
// DalviliaApi.PurchaseOrders.cs (/purchase_orders).
using System.Text.Json.Nodes;

namespace BackOffice;

public static partial class DalviliaApi
{
    /// <summary>POST /auth/token (no Bearer needed).</summary>
    private static void MapToken(IEndpointRouteBuilder app, DalviliaState state)
    {
        app.MapPost("/auth/token", async (HttpRequest request) =>
        {
            JsonObject body;
            try
            {
                if (request.HasFormContentType)
                {
                    var form = await request.ReadFormAsync();
                    body = new JsonObject();
                    foreach (var (k, v) in form)
                        body[k] = v.ToString();
                }
                else
                {
                    body = await ReadObject(request);
                }
            }
            catch (DalviliaBadRequest e)
            {
                return OAuthError(400, "invalid_request", e.Message);
            }

            string? grant = Text(body, "grant_type");
            string? clientId = Text(body, "client_id");
            string? clientSecret = Text(body, "client_secret");
            if (string.IsNullOrEmpty(grant))
                return OAuthError(400, "invalid_request", "grant_type is required");

            bool clientOk;
            lock (state.Sync)
                clientOk = state.Clients.Any(c => c.ClientId == clientId && c.ClientSecrets.Contains(clientSecret ?? "\0"));
            if (!clientOk)
                return OAuthError(401, "invalid_client", "Unknown client or wrong client secret");

            DvIssuedToken? issued;
            switch (grant)
            {
                case "password":
                {
                    string? username = Text(body, "username");
                    string? password = Text(body, "password");
                    string? identifier = Text(body, "identifier");
                    string? masterUserId = Text(body, "master_user_id");
                    if (string.IsNullOrEmpty(username) || password == null)
                        return OAuthError(400, "invalid_request", "username and password are required");

                    if (string.IsNullOrEmpty(identifier) && string.IsNullOrEmpty(masterUserId))
                    {
                        // Master user login.
                        var account = state.FindAccount(username);
                        if (account == null || account.MasterUser.Identifier.Equals(username, StringComparison.OrdinalIgnoreCase) == false
                            || account.Password != password)
                            return OAuthError(400, "invalid_grant", "Wrong username or password");
                        issued = state.Issue(account, null);
                    }
                    else
                    {
                        // Sub-user login under a master user.
                        var account = state.FindAccount(string.IsNullOrEmpty(identifier) ? masterUserId : identifier);
                        DvUser? user = null;
                        if (account != null)
                            lock (state.Sync)
                                user = account.Users.FirstOrDefault(u => u.Username != null
                                    && u.Username.Equals(username, StringComparison.OrdinalIgnoreCase));
                        if (account == null || user == null || user.Password == null || user.Password != password)
                            return OAuthError(400, "invalid_grant", "Wrong username or password");
                        if (user.Active != "1")
                            return OAuthError(400, "invalid_grant", "The user is not active");
                        issued = state.Issue(account, user);
                    }
                    break;
                }
                case "refresh_token":
                {
                    issued = state.Refresh(Text(body, "refresh_token"));
                    if (issued == null)
                        return OAuthError(400, "invalid_grant", "The refresh token is not valid or has expired");
                    break;
                }
                default:
                    return OAuthError(400, "unsupported_grant_type", $"grant_type '{grant}' is not supported");
            }

            return Ok(new JsonObject
            {
                ["token_type"] = "Bearer",
                ["expires_in"] = state.Options.TokenLifetimeSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ["access_token"] = issued.AccessToken,
                ["refresh_token"] = issued.RefreshToken,
            });
        });
    }

    private static IResult OAuthError(int status, string error, string description) =>
        Answer(status, new JsonObject { ["error"] = error, ["error_description"] = description });

    [DalviliaPart]
    private static void MapAccount(RouteGroupBuilder api, DalviliaState state)
    {
        api.MapGet("/master_users", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = new List<JsonObject> { DalviliaState.ToNode(caller.Account.MasterUser) };
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/configurations", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.Configurations.Select(DalviliaState.ToNode).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/shops", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.Shops.Where(s => caller.CanSeeShop(s.Id)).Select(DalviliaState.ToNode).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/shops/{id}", (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            lock (state.Sync)
            {
                var shop = caller.Account.Shops.FirstOrDefault(s => s.Id == id && caller.CanSeeShop(s.Id));
                return shop == null ? Error(404, "not_found", $"Shop {id} not found") : Ok(DalviliaState.ToNode(shop));
            }
        });

        api.MapGet("/entity_types", (HttpContext http) =>
        {
            List<JsonObject> rows;
            lock (state.Sync)
                rows = state.EntityTypes.Select(DalviliaState.ToNode).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/users", (HttpContext http) =>
        {
            var caller = Caller(http);
            string? username = http.Request.Query["username"];
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.Users
                    .Where(u => username == null || (u.Username != null && u.Username.Equals(username, StringComparison.OrdinalIgnoreCase)))
                    .Select(UserView).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/users/{id}", (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            lock (state.Sync)
            {
                var user = caller.Account.Users.FirstOrDefault(u => u.Id == id);
                return user == null ? Error(404, "not_found", $"User {id} not found") : Ok(UserView(user));
            }
        });
    }

    /// <summary>A user as the API shows it: everything but the password.</summary>
    public static JsonObject UserView(DvUser user)
    {
        var node = DalviliaState.ToNode(user);
        node.Remove("password");
        return node;
    }
}
