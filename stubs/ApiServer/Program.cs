// Stand-in for the company's API server that the desktop client talks to at
// Properties.Settings.Default.IP, written for local running and testing: that server can't be
// had here. It serves only the endpoints the program calls, each doing its work on an in-memory
// store seeded from seed.json; nothing is kept after it stops.
//
//   dotnet run --project stubs/ApiServer --urls http://127.0.0.1:5080
//
// then enter http://127.0.0.1:5080 in the login window's Settings. Routes and query names ignore
// case, as the program's spellings vary. Reads answer { "<root key the program reads>": [rows] };
// saves answer the SyncResponse list [{ "SyncId": n, "EntityId": id }], one entry per item sent.
using System.Text.Json.Nodes;
using ApiServer;
using static ApiServer.Store;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));

// ---- Authentication -------------------------------------------------------------------------

app.MapPost("/api/authentication/ValidateUser", async (HttpRequest request) =>
{
    var body = (await JsonNode.ParseAsync(request.Body, Options))?.AsObject();
    string? name = Str(body?["username"]), password = Str(body?["password"]);
    lock (store)
    {
        var user = store.Table("Users").FirstOrDefault(u =>
            string.Equals(Str(u["username"]), name, StringComparison.OrdinalIgnoreCase) && Str(u["password"]) == password);
        if (user is null)
            return Json(new JsonObject { ["Success"] = "false", ["UserRoles"] = new JsonArray(), ["inspectorId"] = null });
        return Json(new JsonObject
        {
            ["Success"] = "true",
            ["id"] = Str(user["id"]),
            ["username"] = Str(user["username"]),
            ["email"] = Str(user["email"]),
            ["inspectorId"] = Int(user["inspectorId"]),
            ["UserRoles"] = user["UserRoles"]?.DeepClone() ?? new JsonArray(),
        });
    }
});

// ---- Clients, rigs and jobs of the logged-in user -------------------------------------------

app.MapGet("/api/clients/getClients", (string? userId) =>
{
    lock (store)
    {
        var clientIds = RigsOf(userId).Select(r => Int(r["ClientID"])).ToHashSet();
        return List("Clients", store.Table("Clients").Where(c => clientIds.Contains(Int(c["ClientID"]))));
    }
});

app.MapGet("/api/rigs/getRigs", (string? userId) =>
{
    lock (store)
        return List("Rigs", RigsOf(userId).Select(rig => With(rig,
            ("ClientName", store.Find("Clients", "ClientID", rig["ClientID"])?["ClientName"]))));
});

app.MapGet("/api/jobs/getActiveJobs", (string? userId) =>
{
    lock (store)
        return List("Jobs", JobsOf(userId).Select(job =>
        {
            var rig = store.Find("Rigs", "RigID", job["RigID"]);
            return With(job, ("Rig", rig?["RigName"]),
                ("Client", store.Find("Clients", "ClientID", rig?["ClientID"])?["ClientName"]));
        }));
});

app.MapGet("/api/insepector/getInspector", (int? jobNo) =>
{
    lock (store)
    {
        var ids = (store.Find("Jobs", "JobNo", jobNo ?? 0)?["InspectorIds"] as JsonArray ?? []).Select(Int).ToHashSet();
        return List("inspectorList", store.Table("Inspectors").Where(i => ids.Contains(Int(i["InspectorId"]))));
    }
});

// ---- The ten lookup lists: a read and a save each -------------------------------------------

(string Get, string Save, string Table, string IdKey, string RootKey)[] lookups =
[
    ("getExPassFail", "SaveExPassFail", "ExPassFail", "ExPassFailId", "ExPassFailList"),
    ("getExIPName", "SaveExIPName", "ExIPName", "ExIPNameId", "ExIPNameList"),
    ("getExInspectType", "SaveExInspectType", "ExInspectType", "ExInspectTypeId", "ExInspectTypeList"),
    ("getExCertAuthority", "SaveExCertAuthority", "ExCertAuthority", "ExCertAuthorityId", "ExCertAuthorityList"),
    ("getExTRating", "SaveExTRating", "ExTRating", "ExTRatingId", "ExTRatingList"),
    ("getExCatNumber", "SaveExCatNumber", "ExCatNumber", "ExCatNumberId", "ExCatNumberList"),
    ("getExGasGroup", "SaveExGasGroup", "ExGasGroup", "ExGasGroupId", "ExGasGroupList"),
    ("getExType", "SaveExType", "ExType", "ExTypeId", "ExTypeList"),
    ("getExZone2", "saveExZone2", "ExZone2", "ExZone2Id", "ExZone2List"),
    ("getExGroupClass", "SaveExGroupClass", "ExGroupClass", "ExGroupClassId", "ExGroupClassList"),
];
foreach (var lookup in lookups)
{
    app.MapGet("/api/ExSurvey/" + lookup.Get, (int? pageNumber, int? maxRecords) =>
    {
        lock (store) return List(lookup.RootKey, Page(store.Table(lookup.Table), pageNumber, maxRecords));
    });
    MapSave("/api/ExSurvey/" + lookup.Save, lookup.Table, lookup.IdKey);
}

// ---- Item types, manufacturers, zones, locations --------------------------------------------

app.MapGet("/api/itemTypes/getItemTypes", (int? categoryTypeId, int? pageNumber, int? maxRecords) =>
{
    lock (store)
        return List("ItemTypes", Page(store.Table("ItemTypes")
            .Where(t => categoryTypeId is null || Int(t["categoryTypeId"]) == categoryTypeId), pageNumber, maxRecords));
});

// The program sends the name as itemTypeName but reads it back as Name.
MapSave("/api/itemTypes/saveItemTypeForMobile", "ItemTypes", "ItemTypeID", (row, item) =>
{
    if (!string.IsNullOrEmpty(Str(item["itemTypeName"]))) row["Name"] = Str(item["itemTypeName"]);
});

app.MapGet("/api/manufacturer/getManufacturer", (int? pageNumber, int? maxRecords) =>
{
    lock (store) return List("ManufactureList", Page(store.Table("Manufacturers"), pageNumber, maxRecords));
});

app.MapGet("/api/itemTypeManufacturer/getAllItemTypesManufacturer", () =>
{
    lock (store)
        return List("ItemType_M_List", store.Table("ItemTypeManufacturers").Select(link => With(link,
            ("ManufactureName", store.Find("Manufacturers", "ManufactureId", link["ManufactureId"])?["ManufactureName"]),
            ("ItemTypeName", store.Find("ItemTypes", "ItemTypeID", link["ItemTypeId"])?["Name"]))));
});

// A saved manufacturer also gets a link to each item type it names (ItemtypeId, ItemtypeIdlist or
// its ItemTypeManufacture entries), so that it shows in getAllItemTypesManufacturer.
MapSave("/api/manufacturer/saveManufacturer", "Manufacturers", "ManufactureId", (row, item) =>
{
    var sentLinks = item["ItemTypeManufacture"] as JsonArray ?? [];
    row.Remove("ItemTypeManufacture");
    int manufactureId = Int(row["ManufactureId"]);
    var itemTypeIds = new[] { Int(item["ItemtypeId"]) }
        .Concat((item["ItemtypeIdlist"] as JsonArray ?? []).Select(Int))
        .Concat(sentLinks.Select(l => Int(l?["ItemTypeId"])));
    var links = store.Table("ItemTypeManufacturers");
    foreach (int itemTypeId in itemTypeIds.Where(id => id > 0).Distinct())
    {
        if (links.Any(l => Int(l["ManufactureId"]) == manufactureId && Int(l["ItemTypeId"]) == itemTypeId)) continue;
        int linkId = store.NextId("ItemTypeManufacturers", "ItemTypeManufactureId");
        links.Add(new JsonObject(Options)
        {
            ["ItemTypeManufactureId"] = linkId,
            ["ManufactureId"] = manufactureId,
            ["ManufactureName"] = Str(row["ManufactureName"]),
            ["ItemTypeId"] = itemTypeId,
            ["ItemTypeName"] = Str(sentLinks.FirstOrDefault(l => Int(l?["ItemTypeId"]) == itemTypeId)?["ItemTypeName"]),
            ["SyncId"] = linkId.ToString(),
        });
    }
});

app.MapGet("/api/ExInspectionZones/GetExInspectionZones", (int? rigId, int? pageNumber, int? maxRecords) =>
{
    lock (store)
        return List("ExInspectionZones", Page(store.Table("Zones")
            .Where(z => rigId is null || Int(z["RigID"]) == rigId), pageNumber, maxRecords));
});

MapSave("/api/ExInspectionZones/SaveExInspectionZone", "Zones", "ZoneID");

app.MapGet("/api/locations/getAllInternalRigLocations", () =>
{
    lock (store) return List("InternalRigLocationList", store.Table("InternalRigLocations"));
});

// A rig's locations are the internal rig locations saved for that rig, with its rig and client.
app.MapGet("/api/locations/getLocations", (int? rigId) =>
{
    lock (store)
        return List("LocationList", store.Table("InternalRigLocations")
            .Where(l => rigId is null || Int(l["rigId"]) == rigId)
            .Select(l =>
            {
                var rig = store.Find("Rigs", "RigID", l["rigId"]);
                var client = store.Find("Clients", "ClientID", rig?["ClientID"]);
                return new JsonObject
                {
                    ["LocationId"] = Int(l["id"]), ["LocationName"] = Str(l["name"]), ["InternalRigLocationId"] = Int(l["id"]),
                    ["ClientId"] = Int(client?["ClientID"]), ["ClientName"] = Str(client?["ClientName"]),
                    ["RigId"] = Int(l["rigId"]), ["RigName"] = Str(rig?["RigName"]), ["SyncId"] = Str(l["syncId"]),
                    ["CreatedBy"] = Str(l["createdBy"]), ["CreatedOn"] = l["createdOn"]?.DeepClone(),
                    ["ModifiedBy"] = Str(l["modifiedBy"]), ["ModifiedOn"] = l["modifiedOn"]?.DeepClone(),
                };
            }));
});

MapSave("/api/locations/saveLocations", "InternalRigLocations", "id");

// ---- Fixed lists: prompts, sections, result options, statuses, criticalities ----------------

app.MapGet("/api/inspectionPrompt/getAllInspectionPrompt", () =>
{
    lock (store) return List("InspectionPromptList", store.Table("InspectionPrompts"));
});
app.MapGet("/api/section/getAllSection", () =>
{
    lock (store) return List("SectionDatalist", store.Table("Sections"));
});
app.MapGet("/api/correctiveActionStatus/getCorrectiveActionStatus", () =>
{
    lock (store) return List("CorrectiveActionStatuses", store.Table("CorrectiveActionStatuses"));
});
app.MapGet("/api/inspectionPrompt/getcriticalitydata", () =>
{
    lock (store) return List("CriticalityList", store.Table("Criticalities"));
});

// ---- Item inspections, corrective actions and their pictures --------------------------------

// The job's inspections, each with its pictures, its corrective actions (with their pictures)
// and the names of the job, rig, client, item type, zone, location and condition it refers to.
app.MapGet("/api/ExSurvey/getExItemsInBulk", (int? rigId, int? jobNo, int? pageNumber, int? maxRecords) =>
{
    lock (store)
    {
        var items = store.Table("ItemInspections").Where(i =>
            (jobNo is null || Int(i["JobNo"]) == jobNo)
            && (rigId is null || Int(store.Find("Jobs", "JobNo", i["JobNo"])?["RigID"]) == rigId));
        return List("InspectionItems", Page(items, pageNumber, maxRecords).Select(InspectionWithDetails));
    }
});

MapSave("/api/ExSurvey/saveExItemInspectionsForMobile", "ItemInspections", "ExItemInspectionId");
MapSave("/api/correctiveActions/saveCorrectiveActions", "CorrectiveActions", "CarID");
MapSave("/api/ExSurvey/saveExInspectionitemPictures", "ItemPictures", "ExPictureId");
MapSave("/api/correctiveActionPictures/saveCorrectiveActionPictures", "CorrectiveActionPictures", "car_pic_ID");

// Deleting an inspection also deletes its pictures and corrective actions.
app.MapPost("/api/ExSurvey/deleteExInspectionItems", async (HttpRequest request) =>
{
    var items = await Items(request);
    lock (store)
    {
        int deleted = 0;
        foreach (int id in items.Select(i => Int(i["ExItemInspectionId"])).Where(id => id > 0))
        {
            deleted += store.Remove("ItemInspections", i => Int(i["ExItemInspectionId"]) == id);
            store.Remove("ItemPictures", p => Int(p["ExItemInspectionId"]) == id);
            foreach (var action in store.Table("CorrectiveActions").Where(a => Int(a["ExItemInspectionId"]) == id).ToList())
                DeleteCorrectiveAction(Int(action["CarID"]));
        }
        return Deleted(deleted);
    }
});

app.MapPost("/api/correctiveActions/deleteCorrectiveActions", async (HttpRequest request) =>
{
    var items = await Items(request);
    lock (store)
        return Deleted(items.Select(i => Int(i["CorrectiveActionId"])).Where(id => id > 0).Sum(DeleteCorrectiveAction));
});

// A picture is deleted by its id, or by its SyncId when the id is 0 (one never stored).
app.MapPost("/api/ExSurvey/DeleteExItemImage", async (HttpRequest request) =>
{
    var items = await Items(request);
    lock (store) return Deleted(items.Sum(p => DeletePicture("ItemPictures", "ExPictureId", p)));
});

app.MapPost("/api/CorrectiveActionPictures/DeleteCorectiveImage", async (HttpRequest request) =>
{
    var items = await Items(request);
    lock (store) return Deleted(items.Sum(p => DeletePicture("CorrectiveActionPictures", "car_pic_ID", p)));
});

app.Run();

// ---- Helpers ---------------------------------------------------------------------------------

static IResult Json(JsonNode node) => Results.Content(node.ToJsonString(), "application/json");

static IResult Deleted(int count) => Json(new JsonObject { ["Success"] = true, ["Deleted"] = count });

/// <summary>Copies of the rows, as a JSON array.</summary>
static JsonArray Copies(IEnumerable<JsonObject> rows) => new(rows.Select(r => (JsonNode)r.DeepClone()).ToArray());

/// <summary>A read's answer: the rows under the root property that the program's response class reads.</summary>
static IResult List(string rootKey, IEnumerable<JsonObject> rows) => Json(new JsonObject { [rootKey] = Copies(rows) });

/// <summary>One page of rows; without maxRecords, all of them.</summary>
static IEnumerable<JsonObject> Page(IEnumerable<JsonObject> rows, int? pageNumber, int? maxRecords) =>
    maxRecords is > 0 ? rows.Skip((Math.Max(pageNumber ?? 1, 1) - 1) * maxRecords.Value).Take(maxRecords.Value) : rows;

/// <summary>
/// A copy of the row with the given properties set to copies of the values (a null value leaves
/// the stored one): the names a read joins in from other tables.
/// </summary>
static JsonObject With(JsonObject row, params (string Key, JsonNode? Value)[] values)
{
    var copy = row.DeepClone().AsObject();
    foreach (var (key, value) in values)
        if (value is not null) copy[key] = value.DeepClone();
    return copy;
}

/// <summary>
/// The items of a save or delete body. The callers of one endpoint wrap the list under different
/// root keys, or send a bare array, or one bare object: the body itself if it is an array,
/// otherwise the first array-valued property of the object, otherwise the object as the only item.
/// </summary>
static async Task<List<JsonObject>> Items(HttpRequest request)
{
    var body = await JsonNode.ParseAsync(request.Body, Options);
    var list = body as JsonArray ?? (body as JsonObject)?.Select(p => p.Value).OfType<JsonArray>().FirstOrDefault();
    if (list is null) return body is JsonObject one ? [one] : [];
    return list.OfType<JsonObject>().ToList();
}

/// <summary>
/// Maps a save: each item is stored (see Store.Save), then passed with its stored row to
/// afterSave, and the answer is the SyncResponse list, in the order sent.
/// </summary>
void MapSave(string path, string table, string idKey, Action<JsonObject, JsonObject>? afterSave = null)
{
    app.MapPost(path, async (HttpRequest request) =>
    {
        var items = await Items(request);
        lock (store)
        {
            var answer = new JsonArray();
            foreach (var item in items)
            {
                int id = store.Save(table, idKey, item);
                afterSave?.Invoke(store.Find(table, idKey, id)!, item);
                answer.Add(new JsonObject { ["SyncId"] = Int(item["SyncId"]), ["EntityId"] = id });
            }
            return Json(answer);
        }
    });
}

/// <summary>The active jobs to which the user's inspector is assigned.</summary>
List<JsonObject> JobsOf(string? userId)
{
    var user = store.Table("Users").FirstOrDefault(u => Str(u["id"]) == userId);
    if (user is null) return [];
    int inspectorId = Int(user["inspectorId"]);
    return store.Table("Jobs").Where(j => ((bool?)j["IsActive"] ?? true)
        && (j["InspectorIds"] as JsonArray ?? []).Any(i => Int(i) == inspectorId)).ToList();
}

/// <summary>The rigs of the user's jobs.</summary>
List<JsonObject> RigsOf(string? userId)
{
    var rigIds = JobsOf(userId).Select(j => Int(j["RigID"])).ToHashSet();
    return store.Table("Rigs").Where(r => rigIds.Contains(Int(r["RigID"]))).ToList();
}

JsonObject InspectionWithDetails(JsonObject item)
{
    int id = Int(item["ExItemInspectionId"]);
    var job = store.Find("Jobs", "JobNo", item["JobNo"]);
    var rig = store.Find("Rigs", "RigID", job?["RigID"]);
    var copy = With(item,
        ("JobNumber", job?["JobNumber"]),
        ("RigName", rig?["RigName"]),
        ("ClientName", store.Find("Clients", "ClientID", rig?["ClientID"])?["ClientName"]),
        ("ItemtypeName", store.Find("ItemTypes", "ItemTypeID", item["ItemtypeId"])?["Name"]),
        ("ZoneName", store.Find("Zones", "ZoneID", item["ZoneID"])?["ZoneName"]),
        ("Location", store.Find("InternalRigLocations", "id", item["LocationId"])?["name"]),
        ("PassFail", store.Find("ExPassFail", "ExPassFailId", item["ExPassFailId"])?["ExPassFailName"]));
    copy["InspectionItemPictures"] = Copies(store.Table("ItemPictures").Where(p => Int(p["ExItemInspectionId"]) == id));
    copy["CorrectiveActions"] = new JsonArray(store.Table("CorrectiveActions")
        .Where(a => Int(a["ExItemInspectionId"]) == id)
        .Select(a => (JsonNode)With(a, ("CorrectiveActionPictures",
            Copies(store.Table("CorrectiveActionPictures").Where(p => Int(p["CarID"]) == Int(a["CarID"]))))))
        .ToArray());
    return copy;
}

/// <summary>Deletes a corrective action with its pictures; returns 1 if it was stored, else 0.</summary>
int DeleteCorrectiveAction(int carId)
{
    store.Remove("CorrectiveActionPictures", p => Int(p["CarID"]) == carId);
    return store.Remove("CorrectiveActions", a => Int(a["CarID"]) == carId);
}

int DeletePicture(string table, string idKey, JsonObject picture)
{
    int id = Int(picture[idKey]);
    string? syncId = Str(picture["SyncId"]);
    if (id > 0) return store.Remove(table, p => Int(p[idKey]) == id);
    return string.IsNullOrEmpty(syncId) ? 0 : store.Remove(table, p => Str(p["SyncId"]) == syncId);
}
