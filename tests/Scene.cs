/*
 * Starts the local server once for the "scene" test collection, builds the services scene against
 * its base URL, and runs frames so startup work can advance. Every service call goes through Run,
 * which makes a blank response, hands the call's coroutine to Host.Run and returns that same
 * response. One Scene serves the whole collection, so anything a test adds on the server stays
 * there for later tests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The stand-in service on a free local port, and the scene built once as the example builds it.
/// </summary>
public class Scene
{
	public const string AliceToken = "alice-token";
	public readonly QuameLia_Services services;

	public Scene()
	{
		// Port 0 lets the system pick the port, and a trailing slash is added to the URL that
		// Start returns before the scene uses it.
		services = Host.BuildScene(QuameLiaServer.Start("http://127.0.0.1:0") + "/");
		Coroutine.RunFrames();
	}

	public T Run<T>(System.Func<T, IEnumerator> call) where T : QuameLia_Response, new()
	{
		T r = new T();
		Host.Run(services, call(r));
		return r;
	}

	public ServerInfo AddServer(bool clan)
	{
		// A clan server is added with only a password and no user id or token, while a plain
		// server is owned by user 1 through AliceToken.
		QuameLia_AddServerResponse r = Run<QuameLia_AddServerResponse>(x => clan
			? QuameLia_Services.Servers.AddClanServer("pw", "Test Clan Server", "Harbor", 8, "127.0.0.1:7800", "clan", 100, x)
			: QuameLia_Services.Servers.AddServer(1, AliceToken, "Test Server", "Canyon", 10, "127.0.0.1:7801", "ctf", 120, x));
		Assert.True(r.success, r.reason);
		return r.server;
	}

	public QuameLia_ServerDetailResponse Detail(string detailId) =>
		Run<QuameLia_ServerDetailResponse>(r => QuameLia_Services.Servers.GetServerDetail(detailId, r));

	public QuameLia_ClanServerDetailResponse ClanDetail(string detailId) =>
		Run<QuameLia_ClanServerDetailResponse>(r => QuameLia_Services.Servers.GetClanServerDetail(detailId, r));

	public List<ServerInfo> Servers() => Run<QuameLia_ServerListResponse>(r => QuameLia_Services.Servers.GetServerList(r)).servers;

	public void Login() => Assert.True(Run<QuameLia_AuthenticateResponse>(r => QuameLia_Services.Authenticate.Execute(1, AliceToken, r)).success);

	/// <summary>An arena with props, terrain (a road, a river, a tree) and height, splat and detail textures.</summary>
	public static CustomArenaInfo NewArena()
	{
		CustomArenaInfo arena = new CustomArenaInfo("", 1, "Dunes");
		arena.props.Add(new CustomArenaInfo.Prop("crate", new Vector3(1, 2, 3), new Vector3(0, 90, 0), new Vector3(1, 1, 1.5f)));
		arena.terrain = new CustomArenaInfo.Terrain(new Vector3(500, 60, 500));
		arena.terrain.heightTexture = new Texture2D(8, 8);
		// Two splat textures and one detail texture come back as splatTotal 2 and detailTotal 1
		// after a save.
		arena.terrain.splatTextures.Add(new Texture2D(4, 4));
		arena.terrain.splatTextures.Add(new Texture2D(4, 4));
		arena.terrain.detailTextures.Add(new Texture2D(2, 2));
		CustomArenaInfo.Path road = new CustomArenaInfo.Path("main road", 6, 2, 1);
		road.nodes.Add(new Vector3(0, 0, 0));
		road.nodes.Add(new Vector3(100, 0, 50.5f));
		arena.terrain.roads.Add(road);
		arena.terrain.rivers.Add(new CustomArenaInfo.Path("creek", 3, 4, 2));
		arena.terrain.trees.Add(new CustomArenaInfo.Tree(new Vector3(10, 0, 20), 1.25f, 2, new Color(0.5f, 0.25f, 1, 0.3f), 3));
		return arena;
	}

	/// <summary>
	/// It never ends on its own, so seeing it done shows that the runner stopped it.
	/// </summary>
	public static IEnumerator Forever()
	{
		while (true)
			yield return null;
	}
}

/// <summary>
/// xUnit creates one Scene for every class in this collection, and runs those tests one after
/// another rather than in parallel.
/// </summary>
[CollectionDefinition("scene")]
public class SceneCollection : ICollectionFixture<Scene> { }
