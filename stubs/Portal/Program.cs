// Stand-in for the portal's JSON web services (api/jsonws) that the app reaches through
// Helpers/ServiceUris.cs, and for the documents its data names. Every answer is computed from
// a JSON data file (default: portal-data.json beside the program); new users, notes and
// uploads are kept in memory while it runs.
// Start: dotnet run --project stubs/Portal -- --port 5080 [--data file.json]
// Data: serviceAccount {emailAddress, password}; users [{userId, emailAddress, password,
// firstName, lastName, ..., portrait (a document path), religiousAttractions [ids]}]; events
// [{eventId, languageId, userIds (whose calendars hold it), the fields answered, image,
// modifiedDate (ms)}]; itineraries [{itineraryId, userId, languageId, title, ..., image,
// days [{day, instructions, points [{pointId, isArticle, pointTitle, ..., pointImage, note}]}]}];
// documents {"/documents/...": base64 bytes}.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + (builder.Configuration["port"] ?? "5080"));
var app = builder.Build();

var data = JsonNode.Parse(File.ReadAllText(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "portal-data.json"))).AsObject();
var service = data["serviceAccount"];
var users = data["users"].AsArray();
var events = data["events"].AsArray();
var itineraries = data["itineraries"].AsArray();
var documents = data["documents"].AsObject();
var fileEntries = (data["fileEntries"] ??= new JsonArray()).AsArray();
// Content given without a modified date counts as changed when the portal started.
var started = Now();
foreach (var item in users.Concat(events).Concat(itineraries))
{
    item["modifiedDate"] ??= started;
}

// One request at a time: the data is a plain JSON tree. Service calls need known credentials;
// a refused upload answers 0, its failure answer, and any other refused call an exception.
var gate = new SemaphoreSlim(1);
app.Use(async (context, next) =>
{
    await gate.WaitAsync();
    try
    {
        if (context.Request.Path.StartsWithSegments("/api/jsonws") && !SignedIn(context.Request.Headers.Authorization))
        {
            await (context.Request.Method == "POST" ? Results.Text("0") : Json(Error("Authenticated access required"))).ExecuteAsync(context);
            return;
        }
        await next();
    }
    finally
    {
        gate.Release();
    }
});

var api = app.MapGroup("/api/jsonws");
var mobile = api.MapGroup("/mobile-services-portlet.mobiles");

api.MapGet("/user/get-user-by-email-address/company-id/10154/email-address/{email}", (string email) =>
    Json(UserByEmail(email) is JsonNode user ? UserAnswer(user) : Error("No User exists with the key {companyId=10154, emailAddress=" + email + "}")));

// Liferay-style parameters, as ServiceUris' CreateUserAccountUri writes them: "name/value", or
// "-name" for none. The new user's password is password1.
api.MapGet("/user/add-user/{**parameters}", (string parameters) =>
{
    var segments = parameters.Split('/');
    var fields = new Dictionary<string, string>();
    for (var i = 0; i < segments.Length; i++)
    {
        fields[segments[i].TrimStart('-')] = segments[i].StartsWith('-') ? null : segments[++i];
    }
    var email = fields.GetValueOrDefault("email-address");
    var male = fields.GetValueOrDefault("male");
    if (fields.GetValueOrDefault("company-id") != "10154" || email == null)
    {
        return Json(Error("Missing company-id or email-address"));
    }
    if (UserByEmail(email) != null)
    {
        return Json(Error("DuplicateUserEmailAddressException: " + email));
    }
    var user = new JsonObject
    {
        ["userId"] = NextId(users, "userId"),
        ["emailAddress"] = email,
        ["password"] = fields.GetValueOrDefault("password1"),
        ["screenName"] = email.Split('@')[0],
        ["firstName"] = fields.GetValueOrDefault("first-name"),
        ["lastName"] = fields.GetValueOrDefault("last-name"),
        ["male"] = string.Equals(male, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(male, "male", StringComparison.OrdinalIgnoreCase),
        ["facebookId"] = long.TryParse(fields.GetValueOrDefault("facebook-id"), out var id) ? id : 0,
        ["portrait"] = "",
        ["religiousAttractions"] = new JsonArray(),
        ["modifiedDate"] = Now()
    };
    users.Add(user);
    return Json(UserAnswer(user));
});

mobile.MapGet("/get-user-portrait/user-id/{userId}", (string userId) =>
    Json(UserById(userId) is JsonNode user ? JsonValue.Create((string)user["portrait"] ?? "") : NoUser(userId)));

mobile.MapGet("/get-user-religious-attractions/user-id/{userId}", (string userId) =>
    Json(UserById(userId) is JsonNode user ? user["religiousAttractions"]?.DeepClone() ?? new JsonArray() : NoUser(userId)));

mobile.MapGet("/check-new-content/group-id/10181/str-name/{name}/timestamp/{timestamp}", (string name, string timestamp) =>
{
    if (name != "Event" || !long.TryParse(timestamp, out var since))
    {
        return Json(Error("No new content of " + name + " since " + timestamp));
    }
    return Json(JsonValue.Create(events.Any(e => (long)e["modifiedDate"] > since)));
});

mobile.MapGet("/get-new-content/page_num/0/str-name/Event/group-id/10181/timestamp/{timestamp}", (string timestamp) =>
    Json(long.TryParse(timestamp, out var since)
        ? Answers(events.Where(e => (long)e["modifiedDate"] > since), "userIds")
        : Error("Not a timestamp: " + timestamp)));

mobile.MapGet("/get-user-calendar-events/company-id/10154/group-id/10181/user-id/{userId}", (string userId) =>
    Json(UserById(userId) != null
        ? Answers(events.Where(e => e["userIds"]?.AsArray().Any(u => u.ToString() == userId) == true), "userIds")
        : NoUser(userId)));

// One row per point of each day: the itinerary's fields, the day's, then the point's.
mobile.MapGet("/get-user-itineraries/group-id/10181/user-id/{userId}/lang_id/{lang}", (string userId, string lang) =>
{
    if (UserById(userId) == null)
    {
        return Json(NoUser(userId));
    }
    var rows = new JsonArray();
    foreach (var itinerary in itineraries.Where(i => i["userId"].ToString() == userId && (string)i["languageId"] == lang))
    {
        var days = itinerary["days"].AsArray();
        var articles = days.SelectMany(d => d["points"].AsArray()).Where(p => (int)p["isArticle"] == 1).Select(p => (string)p["pointId"]);
        foreach (var day in days)
        {
            var order = 0;
            foreach (var point in day["points"].AsArray())
            {
                var row = new JsonObject();
                foreach (var part in new[] { itinerary, day, point })
                {
                    foreach (var field in part.AsObject().Where(f => f.Key != "days" && f.Key != "points"))
                    {
                        row[field.Key] = field.Value?.DeepClone();
                    }
                }
                row["points"] = string.Join(",", articles);
                row["pointOrder"] = ++order;
                rows.Add(row);
            }
        }
    }
    return Json(rows);
});

// The note is stored on that point of the itinerary in every language.
mobile.MapGet("/add-itinerary-note/itinerary-id/{itineraryId}/day/{day}/point-id/{pointId}/note/{**note}", (string itineraryId, string day, string pointId, string note) =>
{
    var stored = false;
    foreach (var itinerary in itineraries.Where(i => (string)i["itineraryId"] == itineraryId))
    {
        var points = itinerary["days"].AsArray().Where(d => d["day"].ToString() == day).SelectMany(d => d["points"].AsArray());
        foreach (var point in points.Where(p => (string)p["pointId"] == pointId))
        {
            point["note"] = note;
            itinerary["modifiedDate"] = Now();
            stored = true;
        }
    }
    return Json(stored ? JsonValue.Create("success") : Error("No itinerary point " + itineraryId + "/" + day + "/" + pointId));
});

// Multipart fields userId, groupId, sourceFileName, title, description, bytes ("[b,b,...]");
// answers the new file entry, or 0 on failure.
mobile.MapPost("/upload-image/repository-id/{repositoryId}/folder-id/{folderId}/-mime-type/change-log/{changeLog}", async (HttpRequest request, string repositoryId, string folderId) =>
{
    try
    {
        var form = await request.ReadFormAsync();
        var user = UserById(form["userId"]);
        var bytes = form["bytes"].ToString().Trim('[', ']').Split(',').Select(byte.Parse).ToArray();
        var path = "/documents/" + repositoryId + "/" + folderId + "/" + form["sourceFileName"];
        if (user == null || string.IsNullOrEmpty(form["sourceFileName"]) || documents.ContainsKey(path))
        {
            return Results.Text("0");
        }
        documents[path] = Convert.ToBase64String(bytes);
        var entry = new JsonObject
        {
            ["fileEntryId"] = NextId(fileEntries, "fileEntryId"),
            ["groupId"] = long.Parse(repositoryId),
            ["folderId"] = long.Parse(folderId),
            ["userId"] = user["userId"].DeepClone(),
            ["title"] = form["title"].ToString(),
            ["description"] = form["description"].ToString(),
            ["sourceFileName"] = form["sourceFileName"].ToString(),
            ["size"] = bytes.Length,
            ["url"] = path,
            ["modifiedDate"] = Now()
        };
        fileEntries.Add(entry);
        return Json(entry);
    }
    catch (Exception)
    {
        return Results.Text("0");
    }
});

// Documents and images, by their portal path; no credentials needed.
app.MapGet("/{**path}", (HttpRequest request) =>
{
    if (documents[request.Path.Value] is not JsonNode content)
    {
        return Results.NotFound();
    }
    new FileExtensionContentTypeProvider().TryGetContentType(request.Path.Value, out var type);
    return Results.Bytes(Convert.FromBase64String((string)content), type ?? "application/octet-stream");
});

await app.StartAsync();
Console.WriteLine("Portal listening on " + app.Urls.First());
await app.WaitForShutdownAsync();

long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

IResult Json(JsonNode node) => Results.Content(node.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }), "application/json");

JsonObject Error(string message) => new JsonObject { ["exception"] = message };

JsonObject NoUser(string userId) => Error("No User exists with the primary key " + userId);

JsonNode UserByEmail(string email) => users.FirstOrDefault(u => string.Equals((string)u["emailAddress"], email, StringComparison.OrdinalIgnoreCase));

JsonNode UserById(string userId) => users.FirstOrDefault(u => u["userId"].ToString() == userId);

long NextId(JsonArray items, string key) => items.Select(i => (long)i[key]).DefaultIfEmpty(0).Max() + 1;

// What get-user answers: the user without the portal's private fields.
JsonObject UserAnswer(JsonNode user) => Answer(user, "password", "portrait", "religiousAttractions");

JsonArray Answers(IEnumerable<JsonNode> items, string hidden) => new JsonArray(items.Select(i => (JsonNode)Answer(i, hidden)).ToArray());

JsonObject Answer(JsonNode item, params string[] hidden)
{
    var answer = item.DeepClone().AsObject();
    foreach (var key in hidden)
    {
        answer.Remove(key);
    }
    return answer;
}

bool SignedIn(string authorization)
{
    try
    {
        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring("Basic ".Length))).Split(':', 2);
        return new[] { service }.Concat(users).Any(u => string.Equals((string)u["emailAddress"], pair[0], StringComparison.OrdinalIgnoreCase) && (string)u["password"] == pair[1]);
    }
    catch (Exception)
    {
        return false;
    }
}
