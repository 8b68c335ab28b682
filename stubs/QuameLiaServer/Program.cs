// Stand-in for the game's web service, which is not part of this project: an in-memory ASP.NET Core
// app seeded from data.json. A request's JSON comes encrypted by the project's own Encryption in the
// form field "content"; a reply is {"success":1,"content":<encrypted JSON>} or {"success":0,"reason":...}.
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using UnityEngine;

public static class QuameLiaServer
{
	/// <summary>The service's state. A call works on a copy, which replaces it only when the call is accepted.</summary>
	public static JsonObject Data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();

	static readonly object gate = new object();
	static WebApplication app;
	static readonly JsonSerializerOptions relaxed = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	static readonly byte[] pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

	/// <summary>Listens at the webServiceUrl of settings.json, with the Encryption settings of that file.</summary>
	public static void Main()
	{
		JsonElement settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"))).RootElement;
		Encryption encryption = new GameObject().AddComponent<Encryption>();
		encryption.k = settings.GetProperty("k").GetString();
		encryption.iv = settings.GetProperty("iv").GetInt32();
		encryption.keySize = settings.GetProperty("keySize").GetInt32();
		encryption.cipherMode = Enum.Parse<CipherMode>(settings.GetProperty("cipherMode").GetString());
		encryption.paddingMode = Enum.Parse<PaddingMode>(settings.GetProperty("paddingMode").GetString());
		Console.WriteLine("Stand-in web service listening on " + Start(settings.GetProperty("webServiceUrl").GetString()));
		app.WaitForShutdown();
	}

	/// <summary>Starts listening at url (port 0 takes a free port) and returns the address bound.</summary>
	public static string Start(string url)
	{
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.UseUrls(url.TrimEnd('/'));
		app = builder.Build();
		app.MapPost("/{**endpoint}", Handle);
		app.StartAsync().GetAwaiter().GetResult();
		return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
	}

	static async Task<IResult> Handle(HttpContext http, string endpoint)
	{
		if (!endpoints.TryGetValue(endpoint, out var call))
			return Results.NotFound();
		IFormCollection form = await http.Request.ReadFormAsync();
		JsonObject reply;
		try
		{
			JsonObject content = JsonNode.Parse(Encryption.DecryptString(form["content"])).AsObject();
			lock (gate)
			{
				JsonObject data = Data.DeepClone().AsObject();
				string result = call(data, content, form.Files["tex"]).ToJsonString(relaxed);
				Data = data;
				reply = new JsonObject { ["success"] = 1, ["content"] = Encryption.EncryptString(result) };
			}
		}
		catch (Exception e)
		{
			reply = new JsonObject { ["success"] = 0, ["reason"] = e.Message };
		}
		return Results.Text(reply.ToJsonString(relaxed), "application/json");
	}

	static readonly Dictionary<string, Func<JsonObject, JsonObject, IFormFile, JsonObject>> endpoints = new()
	{
		["quamelia_authenticate"] = (d, c, tex) =>
		{
			JsonObject user = Token(d, c, "user_id");
			user["qr"] = Guid.NewGuid().ToString("N");
			user["qd"] = Guid.NewGuid().ToString("N");
			return Pick(user, "username", "member_level", "qr", "qd");
		},
		["quamelia_userinfo"] = (d, c, tex) =>
		{
			JsonObject user = Find(d, "users", "id", (string)c["user_id"]);
			JsonObject info = Pick(user, "username", "friends", "is_clan_server");
			info["clans"] = new JsonArray(user["clans"].AsArray().Select(id => Find(d, "clans", "id", id.ToString()).DeepClone()).ToArray());
			info["user_vars"] = Pick(user, "avatar_url");
			return info;
		},
		["quamelia_claninfo"] = (d, c, tex) => Pick(Find(d, "clans", "id", (string)c["clan_id"]), "title"),
		["quamelia_submitstats"] = (d, c, tex) =>
		{
			JsonObject user = Find(d, "users", "id", (string)c["qi"]);
			if ((string)user["qr"] != (string)c["qr"])
				throw Refused("stale qr");
			AddUp(user, "stats", c["stats"]);
			user["qr"] = Guid.NewGuid().ToString("N");
			return Pick(user, "qr");
		},
		["quamelia_submitclanstats"] = (d, c, tex) =>
		{
			JsonObject user = Find(d, "users", "id", (string)c["qi"]);
			if ((string)user["qd"] != (string)c["qd"])
				throw Refused("stale qd");
			AddUp(Detail(d, "clan_details", (string)c["detail_id"]), "clan_kills", c["clan_kills"]);
			user["qd"] = Guid.NewGuid().ToString("N");
			return Pick(user, "qd");
		},
		["quamelia_getserverlist"] = (d, c, tex) => new JsonObject { ["servers"] = d["servers"].DeepClone() },
		["quamelia_getclanserverlist"] = (d, c, tex) => new JsonObject { ["servers"] = d["clan_servers"].DeepClone() },
		["quamelia_addserver"] = (d, c, tex) =>
		{
			JsonObject server = NewServer(d, c, "servers");
			server["owner_user_id"] = (int)Token(d, c, "owner_user_id")["id"];
			d["details"][(string)server["detail_id"]] = new JsonObject { ["password"] = "", ["moderators"] = new JsonArray(), ["banlist"] = new JsonArray() };
			return new JsonObject { ["server"] = server.DeepClone() };
		},
		["quamelia_addclanserver"] = (d, c, tex) =>
		{
			JsonObject server = NewServer(d, c, "clan_servers");
			JsonObject detail = Pick(c, "password");
			detail["original_name"] = (string)c["name"];
			detail["clan_owner"] = 0;
			detail["clan_kills"] = new JsonObject();
			d["clan_details"][(string)server["detail_id"]] = detail;
			return new JsonObject { ["server"] = server.DeepClone() };
		},
		["quamelia_removeserver"] = (d, c, tex) =>
		{
			JsonObject server = OwnServer(d, c, "_id", "owner_user_id");
			d["servers"].AsArray().Remove(server);
			d["details"].AsObject().Remove((string)server["detail_id"]);
			return new JsonObject();
		},
		["quamelia_getserverdetail"] = (d, c, tex) => new JsonObject { ["detail"] = Detail(d, "details", (string)c["_id"]).DeepClone() },
		["quamelia_getclanserverdetail"] = (d, c, tex) => new JsonObject { ["detail"] = Detail(d, "clan_details", (string)c["_id"]).DeepClone() },
		["quamelia_changeservervar"] = (d, c, tex) => SetFields(OwnServer(d, c, "_id", "user_id"), c),
		["quamelia_changedetailvar"] = (d, c, tex) => SetFields(Detail(d, "details", (string)OwnServer(d, c, "detail_id", "user_id")["detail_id"]), c),
		["quamelia_changeclandetailvar"] = (d, c, tex) => SetFields(Detail(d, "clan_details", (string)c["_id"]), c),
		["quamelia_addmoderator"] = (d, c, tex) =>
		{
			JsonArray moderators = Moderators(d, c);
			int id = int.Parse((string)c["new_moderator_id"]);
			if (!moderators.Any(m => (int)m == id))
				moderators.Add(id);
			return new JsonObject();
		},
		["quamelia_removemoderator"] = (d, c, tex) =>
		{
			JsonArray moderators = Moderators(d, c);
			moderators.Remove(moderators.FirstOrDefault(m => (int)m == int.Parse((string)c["moderator_id"])));
			return new JsonObject();
		},
		["quamelia_addban"] = (d, c, tex) =>
		{
			BanList(d, c).Add(Pick(c, "ip_adress", "name"));
			return new JsonObject();
		},
		["quamelia_removeban"] = (d, c, tex) =>
		{
			BanList(d, c);
			return new JsonObject();
		},
		["quamelia_clanserverupdate"] = (d, c, tex) =>
		{
			JsonObject detail = Detail(d, "clan_details", (string)c["detail_id"]);
			JsonObject kills = detail["clan_kills"].AsObject();
			if (kills.Count > 0)
				detail["clan_owner"] = int.Parse(kills.MaxBy(k => (int)k.Value).Key);
			return Pick(detail, "clan_owner");
		},
		["quamelia_getweapons"] = (d, c, tex) => Pick(d, "weapons"),
		["custom_arenas/GetUserArenas"] = (d, c, tex) =>
		{
			Find(d, "users", "id", (string)c["owner_user_id"]);
			return new JsonObject { ["arenas"] = new JsonArray(d["arenas"].AsArray().Where(a => a["owner_user_id"].ToString() == (string)c["owner_user_id"]).Select(a => a.DeepClone()).ToArray()) };
		},
		["custom_arenas/GetArena"] = (d, c, tex) => new JsonObject { ["arena"] = Find(d, "arenas", "_id", (string)c["arena_id"]).DeepClone() },
		["custom_arenas/SaveArena"] = (d, c, tex) =>
		{
			JsonObject user = Token(d, c, "owner_user_id");
			JsonObject arena = JsonNode.Parse((string)c["custom_arena_json"]).AsObject();
			if (arena["_id"] == null)
				arena["_id"] = NextId(d);
			else
				d["arenas"].AsArray().Remove(OwnArena(d, user, (string)arena["_id"]));
			arena["owner_user_id"] = (int)user["id"];
			d["arenas"].AsArray().Add(arena);
			return new JsonObject { ["arena_id"] = (string)arena["_id"] };
		},
		["custom_arenas/SaveArenaTex"] = (d, c, tex) =>
		{
			JsonObject arena = OwnArena(d, Token(d, c, "owner_user_id"), (string)c["arena_id"]);
			MemoryStream stream = new MemoryStream();
			tex?.CopyTo(stream);
			byte[] png = stream.ToArray();
			if (!png.AsSpan().StartsWith(pngSignature))
				throw Refused("tex is not a PNG");
			d["textures"][(string)arena["_id"]] ??= new JsonObject();
			d["textures"][(string)arena["_id"]][(string)c["tex_type"]] = Convert.ToBase64String(png);
			return new JsonObject();
		},
	};

	static Exception Refused(string why) => new InvalidOperationException(why);

	static JsonObject Find(JsonObject d, string list, string key, string value) =>
		d[list].AsArray().FirstOrDefault(x => x[key]?.ToString() == value)?.AsObject() ?? throw Refused("unknown " + key + " " + value);

	static JsonObject Detail(JsonObject d, string map, string id) => d[map][id]?.AsObject() ?? throw Refused("unknown detail " + id);

	/// <summary>The user whose id (under idKey) and auth_token the request holds.</summary>
	static JsonObject Token(JsonObject d, JsonObject c, string idKey) =>
		d["users"].AsArray().FirstOrDefault(u => u["id"].ToString() == (string)c[idKey] && (string)u["auth_token"] == (string)c["auth_token"])?.AsObject()
		?? throw Refused("invalid auth token");

	/// <summary>The server whose key matches the request's _id, when the token's user owns it.</summary>
	static JsonObject OwnServer(JsonObject d, JsonObject c, string key, string idKey)
	{
		JsonObject user = Token(d, c, idKey);
		JsonObject server = Find(d, "servers", key, (string)c["_id"]);
		if ((int)server["owner_user_id"] != (int)user["id"])
			throw Refused("not the server's owner");
		return server;
	}

	static JsonObject OwnArena(JsonObject d, JsonObject user, string id)
	{
		JsonObject arena = Find(d, "arenas", "_id", id);
		if ((int)arena["owner_user_id"] != (int)user["id"])
			throw Refused("not the arena's owner");
		return arena;
	}

	static JsonArray Moderators(JsonObject d, JsonObject c) =>
		Detail(d, "details", (string)OwnServer(d, c, "_id", "user_id")["detail_id"])["moderators"].AsArray();

	/// <summary>The ban list of the request's detail, less the ban on its ip_adress, for its owner or a moderator.</summary>
	static JsonArray BanList(JsonObject d, JsonObject c)
	{
		JsonObject user = Token(d, c, "user_id");
		JsonObject detail = Detail(d, "details", (string)c["_id"]);
		bool owner = (int)Find(d, "servers", "detail_id", (string)c["_id"])["owner_user_id"] == (int)user["id"];
		if (!owner && !detail["moderators"].AsArray().Any(m => (int)m == (int)user["id"]))
			throw Refused("not the server's owner or a moderator");
		JsonArray bans = detail["banlist"].AsArray();
		bans.Remove(bans.FirstOrDefault(b => (string)b["ip_adress"] == (string)c["ip_adress"]));
		return bans;
	}

	static JsonObject NewServer(JsonObject d, JsonObject c, string list)
	{
		JsonObject server = Pick(c, "ip", "name", "arena", "game_mode");
		server["_id"] = NextId(d);
		server["detail_id"] = NextId(d);
		server["max_players"] = int.Parse((string)c["max_players"]);
		server["ping_limit"] = int.Parse((string)c["ping_limit"]);
		d[list].AsArray().Add(server);
		return server;
	}

	/// <summary>Sets each field of the request but the user, token and id; max_players and ping_limit as numbers.</summary>
	static JsonObject SetFields(JsonObject target, JsonObject c)
	{
		foreach (var (key, value) in c)
			if (key != "user_id" && key != "auth_token" && key != "_id")
				target[key] = key == "max_players" || key == "ping_limit" ? int.Parse((string)value) : value.DeepClone();
		return new JsonObject();
	}

	static void AddUp(JsonObject owner, string key, JsonNode more)
	{
		owner[key] ??= new JsonObject();
		foreach (var (name, value) in more.AsObject())
			owner[key][name] = ((int?)owner[key][name] ?? 0) + (int)value;
	}

	static string NextId(JsonObject d)
	{
		int id = (int)d["next_id"];
		d["next_id"] = id + 1;
		return id.ToString();
	}

	static JsonObject Pick(JsonNode from, params string[] keys)
	{
		JsonObject picked = new JsonObject();
		foreach (string key in keys)
			picked[key] = from[key]?.DeepClone();
		return picked;
	}
}
