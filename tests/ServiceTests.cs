/*
 * Exercises each service against the local server's seeded data. Where a response cannot show the
 * effect, such as stat totals or saved textures, the tests read QuameLiaServer.Data directly.
 * Tests that change a server make their own through Scene.AddServer, because the shared fixture
 * keeps earlier additions. Stat tests call Login first, since Authenticate sets queryId and
 * queryUrl on the submit services.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>One test for each service of src/, through the scene as the host builds it.</summary>
[Collection("scene")]
public class ServiceTests
{
	readonly Scene scene;

	public ServiceTests(Scene scene)
	{
		this.scene = scene;
	}

	/// <summary>
	/// This is the first seeded user, the one that authenticates as id 1 with AliceToken. It is
	/// read anew on each use, so it reflects server-side changes.
	/// </summary>
	static JsonNode Alice => QuameLiaServer.Data["users"][0];

	[Fact]
	public void Start_AddsTheServicesOnce()
	{
		GameObject first = scene.services.gameObject;
		MonoBehaviour[] services = { QuameLia_Services.Authenticate, QuameLia_Services.UserInfo, QuameLia_Services.ClanInfo,
			QuameLia_Services.SubmitStats, QuameLia_Services.Stats, QuameLia_Services.SubmitClanStats,
			QuameLia_Services.Servers, QuameLia_Services.CustomArenas, QuameLia_Services.Weapons };

		// A second QuameLia_Services on its own object, running an endless coroutine, checks what
		// happens when the component is created again.
		QuameLia_Services second = new GameObject().AddComponent<QuameLia_Services>();
		Coroutine onSecond = second.StartCoroutine(Scene.Forever());
		Coroutine.RunFrames();

		// Every static service must still sit on the first object, and Authenticate must be the
		// instance captured before, so the second component replaced nothing. Its endless
		// coroutine being done shows it was stopped.
		Assert.All(services, s => Assert.Same(first, s.gameObject));
		Assert.Same(services[0], QuameLia_Services.Authenticate);
		Assert.True(onSecond.isDone);
	}

	[Fact]
	public void EncryptedTransport_RoundTripsWithAFreshIv()
	{
		string text = "{\"user_id\":\"1\",\"auth_token\":\"x\"}";
		string once = Encryption.EncryptString(text);

		// Encrypting the same text twice must give different output, yet the output still decrypts
		// back to the text.
		Assert.NotEqual(once, Encryption.EncryptString(text));
		Assert.Equal(text, Encryption.DecryptString(once));
		// A non-ASCII character checks that text survives the encode and decode steps around the
		// cipher.
		string accented = "{\"name\":\"Zoë\"}";
		Assert.Equal(accented, Encryption.DecryptString(Encryption.EncryptString(accented)));
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5.Md5Sum("abc"));
	}

	[Fact]
	public void Authenticate_GivesTheUserAndStoresQrAndQd()
	{
		QuameLia_AuthenticateResponse r = scene.Run<QuameLia_AuthenticateResponse>(x => QuameLia_Services.Authenticate.Execute(1, Scene.AliceToken, x));

		Assert.True(r.success);
		Assert.Equal("alice", r.username);
		Assert.Equal("2", r.memberLevel);
		// The query id equals the user id passed to Execute, and each submit service takes its URL
		// from the user's qr or qd field.
		Assert.Equal(1, QuameLia_SubmitStats.queryId);
		Assert.Equal((string)Alice["qr"], QuameLia_SubmitStats.queryUrl);
		Assert.Equal(1, QuameLia_SubmitClanStats.queryId);
		Assert.Equal((string)Alice["qd"], QuameLia_SubmitClanStats.queryUrl);
	}

	[Fact]
	public void UserInfo_GivesProfileFriendsAndClans()
	{
		QuameLia_UserInfoResponse r = scene.Run<QuameLia_UserInfoResponse>(x => QuameLia_Services.UserInfo.Execute(2, x));

		Assert.True(r.success);
		Assert.Equal("bob", r.username);
		Assert.Equal(new[] { "alice" }, r.friends);
		// Clans come in the order 10, 11, so index 1 is clan 11, and the image URLs are relative
		// paths.
		Assert.Equal(new[] { 10, 11 }, r.clans.Select(c => c.id));
		Assert.Equal("Iron Owls", r.clans[1].title);
		Assert.Equal("/clans/11.png", r.clans[1].photoUrl);
		Assert.Equal("/avatars/bob.png", r.avatarUrl);
		Assert.True(r.isClanServer);
	}

	[Fact]
	public void ClanInfo_GivesTheTitle()
	{
		// The clan id is passed here as a string, although UserInfo gives clan ids as ints.
		QuameLia_ClanInfoResponse r = scene.Run<QuameLia_ClanInfoResponse>(x => QuameLia_Services.ClanInfo.Execute("10", x));

		Assert.True(r.success);
		Assert.Equal("Red Foxes", r.title);
	}

	[Fact]
	public void Stats_SumsRepeatsAndForceSendReachesTheTotals()
	{
		scene.Login();
		// This is the kill total before the test, or 0 if the user has no stats yet, since totals
		// accumulate on the shared server.
		int kills = (int?)Alice["stats"]?["kill"] ?? 0;
		QuameLia_Stats stats = QuameLia_Services.Stats;
		// The three kill calls add 1 + 1 + 3 = 5, so a baseline of 4 must end at 9.
		stats.AddStat("kill");
		stats.AddStat("kill");
		stats.AddStat("kill", 3);
		stats.AddStat("win");

		stats.ForceSendStats();
		// Frames run until the server holds a win total and the stats URL still equals Alice's qr,
		// which signals that the send arrived.
		Coroutine.RunFrames(() => Alice["stats"]?["win"] != null && QuameLia_SubmitStats.queryUrl == (string)Alice["qr"]);

		Assert.Equal(kills + 5, (int)Alice["stats"]["kill"]);
	}

	[Fact]
	public void ClanStats_AddKillsAndUpdateMakesTheTopClanOwner()
	{
		scene.Login();
		// A fresh clan server, so its kill totals hold only what this test sends.
		ServerInfo server = scene.AddServer(clan: true);

		QuameLia_Response r = scene.Run<QuameLia_Response>(x => QuameLia_Services.SubmitClanStats.Execute(server.detail_id,
			new Dictionary<string, int> { ["10"] = 3, ["11"] = 7 }, x));
		Assert.True(r.success);
		Assert.Equal((string)Alice["qd"], QuameLia_SubmitClanStats.queryUrl);
		// UpdateClanServer turns the submitted kills into ownership: with 7 kills against 3, clan
		// 11 becomes the owner.
		Assert.True(scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.UpdateClanServer(server.detail_id, x)).success);

		QuameLia_ClanServerDetailResponse detail = scene.ClanDetail(server.detail_id);
		Assert.Equal(new Dictionary<string, int> { ["10"] = 3, ["11"] = 7 }, detail.clanKills);
		Assert.Equal("11", detail.clanOwner);
	}

	[Fact]
	public void ServerLists_GiveTheServersAndClanServersWithoutOwner()
	{
		// Seeded server 1 has detail id "2", a key separate from its server id.
		ServerInfo server = scene.Servers().Single(s => s.id == "1");
		QuameLia_ServerListResponse clan = scene.Run<QuameLia_ServerListResponse>(x => QuameLia_Services.Servers.GetClanServerList(x));

		Assert.Equal(("127.0.0.1:7777", 1, "Foxhole", "Canyon", 16, "deathmatch", 200, "2"),
			(server.ip, server.owner_user_id, server.name, server.arena, server.max_players, server.game_mode, server.ping_limit, server.detail_id));
		// The seeded clan server 3 reports owner_user_id -1 rather than a user.
		ServerInfo roost = clan.servers.Single(s => s.id == "3");
		Assert.Equal(("Owl Roost", -1, "4"), (roost.name, roost.owner_user_id, roost.detail_id));
	}

	[Fact]
	public void AddAndRemoveServers()
	{
		ServerInfo added = scene.AddServer(clan: false);
		ServerInfo clan = scene.AddServer(clan: true);

		// A server added as user 1 is owned by user 1, and its name, player count and mode come
		// from Scene.AddServer's arguments.
		Assert.Equal(("Test Server", 1, 10, "ctf"), (added.name, added.owner_user_id, added.max_players, added.game_mode));
		Assert.Contains(scene.Servers(), s => s.id == added.id);
		Assert.Contains(scene.Run<QuameLia_ServerListResponse>(x => QuameLia_Services.Servers.GetClanServerList(x)).servers, s => s.id == clan.id);

		// Removal takes the server id together with the owner's id and token.
		QuameLia_Response removed = scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.RemoveServer(1, Scene.AliceToken, added.id, x));
		Assert.True(removed.success);
		Assert.DoesNotContain(scene.Servers(), s => s.id == added.id);
	}

	[Fact]
	public void ServerDetails_GiveDetailAndClanDetail()
	{
		// Detail "2" belongs to seeded server 1, which has an empty password, user 2 as moderator
		// and no bans.
		QuameLia_ServerDetailResponse detail = scene.Detail("2");
		QuameLia_ClanServerDetailResponse clan = scene.ClanDetail(scene.AddServer(clan: true).detail_id);

		Assert.Equal("", detail.password);
		Assert.Equal(new[] { 2 }, detail.moderators);
		Assert.Empty(detail.banDict);
		Assert.Empty(clan.clanKills);
		// A new clan server reports owner "0" until an update, and keeps the name and password it
		// was given in AddClanServer.
		Assert.Equal(("0", "Test Clan Server", "pw"), (clan.clanOwner, clan.originalName, clan.password));
	}

	[Fact]
	public void ServerSettings_SetServerDetailAndClanDetailVars()
	{
		ServerInfo server = scene.AddServer(clan: false);
		ServerInfo clan = scene.AddServer(clan: true);

		// Server vars are set by server id and detail vars by detail id, and only the clan detail
		// call takes no user or token. The value "24" is sent as a string but read back as the int
		// 24.
		scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.SetServerVar(1, Scene.AliceToken, server.id, "max_players", "24", x));
		scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.SetDetailVar(1, Scene.AliceToken, server.detail_id, "password", "secret", x));
		scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.SetClanDetailVar(clan.detail_id, "password", "owls", x));

		Assert.Equal(24, scene.Servers().Single(s => s.id == server.id).max_players);
		Assert.Equal("secret", scene.Detail(server.detail_id).password);
		Assert.Equal("owls", scene.ClanDetail(clan.detail_id).password);
	}

	[Fact]
	public void Moderators_AddAndRemove()
	{
		ServerInfo server = scene.AddServer(clan: false);

		// Moderators are set through the server id but read back through the detail id.
		scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.AddModerator(1, Scene.AliceToken, server.id, 2, x));
		// After adding, the list holds only user 2, so a fresh server starts with no moderators.
		Assert.Equal(new[] { 2 }, scene.Detail(server.detail_id).moderators);

		scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.RemoveModerator(1, Scene.AliceToken, server.id, 2, x));
		Assert.Empty(scene.Detail(server.detail_id).moderators);
	}

	[Fact]
	public void Bans_AddAndRemove()
	{
		ServerInfo server = scene.AddServer(clan: false);

		// Bans are keyed by detail id and stored as a map from IP address to reason, and removal
		// needs only the IP.
		QuameLia_Response added = scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.AddBan(1, Scene.AliceToken, server.detail_id, "griefer", "192.0.2.7", x));
		Assert.True(added.success);
		Assert.Equal(new Dictionary<string, string> { ["192.0.2.7"] = "griefer" }, scene.Detail(server.detail_id).banDict);

		scene.Run<QuameLia_Response>(x => QuameLia_Services.Servers.RemoveBan(1, Scene.AliceToken, server.detail_id, "192.0.2.7", x));
		Assert.Empty(scene.Detail(server.detail_id).banDict);
	}

	[Fact]
	public void Weapons_GivesTheList()
	{
		QuameLia_Response r = scene.Run<QuameLia_Response>(x => QuameLia_Services.Weapons.GetWeapons(x));

		Assert.True(r.success);
		// The weapon list sits under contentJson as JSON nodes, with the names in server order.
		Assert.Equal(new[] { "Rifle", "Shotgun", "Rocket Launcher" }, r.contentJson["weapons"].list.Select(w => w["name"].str));
	}

	[Fact]
	public void Arenas_ListAndGetGiveTheSavedValuesBack()
	{
		CustomArenaInfo saved = Scene.NewArena();
		Assert.True(scene.Run<QuameLia_SaveArenaResponse>(x => QuameLia_Services.CustomArenas.SaveArena(1, Scene.AliceToken, saved, x)).success);

		QuameLia_UserArenasResponse list = scene.Run<QuameLia_UserArenasResponse>(x => QuameLia_Services.CustomArenas.GetUserArenas(1, x));
		CustomArenaInfo arena = scene.Run<QuameLia_ArenaResponse>(x => QuameLia_Services.CustomArenas.GetArena(saved.id, x)).arena;

		Assert.Contains(list.arenas, a => a.id == saved.id && a.name == "Dunes");
		QuameLia_UserArenasResponse unknown = scene.Run<QuameLia_UserArenasResponse>(x => QuameLia_Services.CustomArenas.GetUserArenas(99, x));
		// An unknown user id fails with exactly this reason and returns an empty, non-null list.
		Assert.Equal((false, "unknown id 99"), (unknown.success, unknown.reason));
		Assert.Empty(unknown.arenas);
		Assert.Equal((saved.id, 1, "Dunes"), (arena.id, arena.ownerUserId, arena.name));
		CustomArenaInfo.Prop prop = Assert.Single(arena.props);
		Assert.Equal(("crate", new Vector3(1, 2, 3), new Vector3(0, 90, 0), new Vector3(1, 1, 1.5f)), (prop.name, prop.pos, prop.rot, prop.scale));
		CustomArenaInfo.Terrain terrain = arena.terrain;
		Assert.Equal((new Vector3(500, 60, 500), 2, 1), (terrain.size, terrain.splatTotal, terrain.detailTotal));
		CustomArenaInfo.Path road = Assert.Single(terrain.roads);
		Assert.Equal(("main road", 6, 2, 1), (road.name, road.width, road.smoothness, road.textureId));
		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(100, 0, 50.5f) }, road.nodes);
		Assert.Equal("creek", Assert.Single(terrain.rivers).name);
		CustomArenaInfo.Tree tree = Assert.Single(terrain.trees);
		// The tree colour comes back with alpha 1 although it was saved with 0.3, so only red,
		// green and blue round-trip.
		Assert.Equal((new Vector3(10, 0, 20), 1.25f, 2f, new Color(0.5f, 0.25f, 1, 1), 3), (tree.pos, tree.widthScale, tree.heightScale, tree.color, tree.treeIndex));
	}

	[Fact]
	public void Arenas_SaveSendsTheArenaAndItsTextures()
	{
		CustomArenaInfo arena = Scene.NewArena();

		QuameLia_SaveArenaResponse r = scene.Run<QuameLia_SaveArenaResponse>(x => QuameLia_Services.CustomArenas.SaveArena(1, Scene.AliceToken, arena, x));

		Assert.True(r.success, r.reason);
		// The id in the response is also written onto the arena that was passed in.
		Assert.Equal(r.arena_id, arena.id);
		JsonObject textures = QuameLiaServer.Data["textures"][arena.id].AsObject();
		// Textures are stored per arena as height first, then splats and details numbered from 1
		// in list order.
		Assert.Equal(new[] { "height", "splat1", "splat2", "detail1" }, textures.Select(t => t.Key));
	}
}
