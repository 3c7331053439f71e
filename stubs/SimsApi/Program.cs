// SimsApi: a stand-in for SIMS's servers, not SIMS: a plain sign-in (STS) stand-in, the vendor management API,
// OneRoster v1.1 and DeX (OData), so that FullDemo runs here with SIMS_HOST pointing at it.
// Every answer is computed from the data file named by the first argument.
// Start: dotnet run --project stubs/SimsApi -- stubs/SimsApi/sample.json --urls http://127.0.0.1:5080
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

// Loads the data file once and answers from its sites. /connect/token remembers each new token
// with the organisation taken from acr_values. The partner routes need only a known token, while
// the OneRoster and DeX routes pick the site of the token's organisation or answer 401. OneRoster
// lists page by offset and limit, 100 by default; DeX lists page by $skip with a fixed dexPageSize
// and carry an @odata.nextLink while rows remain.
var data = JsonNode.Parse(File.ReadAllText(args[0]))!;
var sites = data["sites"]!.AsArray();
var tokens = new ConcurrentDictionary<string, string>();   // token -> organisation it was issued for

var builder = WebApplication.CreateBuilder(args.Skip(1).ToArray());
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

string? OrgOf(HttpRequest request)
{
    string auth = request.Headers.Authorization.ToString();
    return auth.StartsWith("Bearer ") && tokens.TryGetValue(auth.Substring(7), out var org) ? org : null;
}

JsonNode? SiteOf(string? org) =>
    sites.FirstOrDefault(s => !string.IsNullOrEmpty(org) && string.Equals((string?)s!["OrganisationId"], org, StringComparison.OrdinalIgnoreCase));

IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

IResult Unauthorized() =>
    Results.Text(new JsonObject { ["statusCode"] = "401", ["message"] = "No token issued for an organisation" }.ToJsonString(), "application/json", statusCode: 401);

int Number(HttpRequest request, string name, int otherwise) =>
    int.TryParse(request.Query[name], out var n) ? n : otherwise;

app.Use(async (context, next) =>
{
    await next();
    Console.WriteLine($"{context.Response.StatusCode} {context.Request.Method} {context.Request.Path}{context.Request.QueryString} org={OrgOf(context.Request)}");
});

app.MapPost("/connect/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    string token = Guid.NewGuid().ToString("N");
    tokens[token] = form["acr_values"].ToString().Replace("orgselected:", "");
    return Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 });
});

app.MapGet("/api/v1/partner/{applicationId}/GetSiteByApplication", (string applicationId, HttpRequest request) =>
    OrgOf(request) == null ? Unauthorized()
        : Json(new JsonArray(sites.Select(s => (JsonNode)new JsonObject { ["OrganisationId"] = s!["OrganisationId"]!.DeepClone() }).ToArray())));

app.MapGet("/api/v1/partner/{applicationId}/{organisationId}/Clients", (string applicationId, string organisationId, HttpRequest request) =>
{
    if (OrgOf(request) == null) return Unauthorized();
    var site = SiteOf(organisationId);
    return site == null ? Results.NotFound() : Json(site["Clients"]!.DeepClone());
});

app.MapGet("/ims/oneroster/v1p1/{collection}", (string collection, HttpRequest request) =>
{
    var site = SiteOf(OrgOf(request));
    if (site == null) return Unauthorized();
    // collection -> the list it reads and is wrapped in, and the field and value it is chosen by
    (string list, string? field, string? value) = collection.ToLowerInvariant() switch
    {
        "users" => ("users", null, null),
        "teachers" => ("users", "role", "teacher"),
        "students" => ("users", "role", "student"),
        "classes" => ("classes", null, null),
        "enrollments" => ("enrollments", null, null),
        "academicsessions" => ("academicSessions", null, null),
        "terms" => ("academicSessions", "type", "term"),
        "gradingperiods" => ("academicSessions", "type", "gradingPeriod"),
        "schools" => ("orgs", "type", "school"),
        _ => ("", null, null)
    };
    var items = site["oneroster"]![list]?.AsArray().Where(i => field == null || (string?)i![field] == value);
    if (items == null) return Results.NotFound();
    var page = new JsonArray(items.Skip(Number(request, "offset", 0)).Take(Number(request, "limit", 100)).Select(i => i!.DeepClone()).ToArray());
    return Json(new JsonObject { [list] = page });
});

app.MapGet("/ssli01/{service}/V3/{entity}", (string service, string entity, HttpRequest request) =>
{
    var site = SiteOf(OrgOf(request));
    if (site == null) return Unauthorized();
    var items = site["dex"]![entity]?.AsArray().AsEnumerable();
    if (items == null) return Results.NotFound();
    string filter = request.Query["$filter"].ToString();
    if (filter != "")
    {
        // Only Field eq 'value' is understood here, where OData itself allows fuller $filter
        // expressions.
        var match = Regex.Match(filter, @"^(\w+) eq '(.*)'$");
        if (!match.Success) return Results.BadRequest("$filter must be: Field eq 'value'");
        items = items.Where(i => i![match.Groups[1].Value]?.ToString() == match.Groups[2].Value);
    }
    var fields = request.Query["$select"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
    int skip = Number(request, "$skip", 0), size = (int)data["dexPageSize"]!;
    var page = items.Skip(skip).Take(size).Select(i => fields.Length == 0 ? i!.DeepClone()
        : new JsonObject(fields.Select(f => KeyValuePair.Create(f, i![f]?.DeepClone()))));
    var body = new JsonObject { ["value"] = new JsonArray(page.ToArray()) };
    if (items.Count() > skip + size)
    {
        var query = request.Query.ToDictionary(q => q.Key, q => q.Value.ToString());
        query["$skip"] = (skip + size).ToString();
        body["@odata.nextLink"] = $"{request.Scheme}://{request.Host}{request.Path}{QueryString.Create(query!)}";
    }
    return Json(body);
});

app.Run();
