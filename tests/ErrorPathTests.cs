/*
 * Each test runs a service call through the shared Scene fixture's Run and checks the response. It
 * also checks the state the call may change: the client's QuameLia_SubmitStats.queryUrl or the
 * QuameLiaServer.Data in the same process. All tests share one scene through the "scene"
 * collection, so a test that changes shared state, such as the service URL, puts it back before it
 * ends.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>The refusals and failures the services rest on.</summary>
[Collection("scene")]
public class ErrorPathTests
{
	readonly Scene scene;

	public ErrorPathTests(Scene scene)
	{
		this.scene = scene;
	}

	[Fact]
	public void WrongToken_FailsWithTheServicesReasonAndKeepsQr()
	{
		scene.Login();
		// The value is read after Login, so the last assertion shows that a refused authenticate
		// leaves it as it was.
		string qr = QuameLia_SubmitStats.queryUrl;

		QuameLia_ReasonResponse r = scene.Run<QuameLia_ReasonResponse>(x => QuameLia_Services.Authenticate.Execute(1, "wrong", x));

		Assert.False(r.success);
		Assert.Equal("invalid auth token", r.reason);
		// contentJson holds the service's raw reply, and a refusal carries success 0.
		Assert.Equal(0, r.contentJson["success"].n);
		Assert.Equal(qr, QuameLia_SubmitStats.queryUrl);
	}

	[Fact]
	public void ClosedPort_Fails()
	{
		// Binding port 0 takes a free port, and stopping the listener leaves that port closed, so
		// the request cannot connect.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		string url = scene.services.webServiceUrl;
		// webServiceUrl belongs to the scene that every test in the collection shares, which is
		// why the finally block restores it.
		scene.services.webServiceUrl = "http://127.0.0.1:" + port + "/";
		try
		{
			QuameLia_Response r = scene.Run<QuameLia_Response>(x => QuameLia_Services.ClanInfo.Execute("10", x));

			Assert.False(r.success);
			Assert.Null(r.contentJson);
		}
		finally
		{
			scene.services.webServiceUrl = url;
		}
	}

	[Fact]
	public void StaleQr_IsRefusedAndTheTotalsStay()
	{
		scene.Login();
		QuameLia_SubmitStats.queryUrl = "stale";
		// This is null when the first user has no stats yet, and JsonNode.DeepEquals counts two
		// nulls as equal, so the check holds either way.
		JsonNode before = QuameLiaServer.Data["users"][0]["stats"]?.DeepClone();

		QuameLia_Response r = scene.Run<QuameLia_Response>(x => QuameLia_Services.SubmitStats.Execute(new Dictionary<string, int> { ["kill"] = 9 }, x));

		Assert.False(r.success);
		Assert.Equal("stale", QuameLia_SubmitStats.queryUrl);
		Assert.True(JsonNode.DeepEquals(before, QuameLiaServer.Data["users"][0]["stats"]));
	}

	[Fact]
	public void SecondSaveOfAnArena_UpdatesIt()
	{
		CustomArenaInfo arena = Scene.NewArena();
		scene.Run<QuameLia_SaveArenaResponse>(x => QuameLia_Services.CustomArenas.SaveArena(1, Scene.AliceToken, arena, x));
		string id = arena.id;
		int count = scene.Run<QuameLia_UserArenasResponse>(x => QuameLia_Services.CustomArenas.GetUserArenas(1, x)).arenas.Count;

		arena.name = "Dunes II";
		QuameLia_SaveArenaResponse r = scene.Run<QuameLia_SaveArenaResponse>(x => QuameLia_Services.CustomArenas.SaveArena(1, Scene.AliceToken, arena, x));

		Assert.True(r.success, r.reason);
		Assert.Equal(id, r.arena_id);
		// The count must be the same after the second save, which shows the save replaced the
		// stored arena instead of adding another.
		Assert.Equal(count, scene.Run<QuameLia_UserArenasResponse>(x => QuameLia_Services.CustomArenas.GetUserArenas(1, x)).arenas.Count);
		Assert.Equal("Dunes II", scene.Run<QuameLia_ArenaResponse>(x => QuameLia_Services.CustomArenas.GetArena(id, x)).arena.name);
	}

	[Fact]
	public void RefusedTextureUpload_FailsTheSaveWithItsReason()
	{
		CustomArenaInfo arena = Scene.NewArena();
		// The expected reason is the service's refusal of a texture part that does not start with
		// the PNG signature. The save must pass that upload failure on as its own.
		arena.terrain.heightTexture = null;

		QuameLia_SaveArenaResponse r = scene.Run<QuameLia_SaveArenaResponse>(x => QuameLia_Services.CustomArenas.SaveArena(1, Scene.AliceToken, arena, x));

		Assert.False(r.success);
		Assert.Equal("tex is not a PNG", r.reason);
	}
}
