using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The host's part: plays the Unity scene that holds Encryption and QuameLia_Services, logs a user in
/// and lists the servers. Usage: example USER_ID AUTH_TOKEN
/// </summary>
public static class Host
{
	public static int Main(string[] args)
	{
		QuameLia_Services scene = BuildScene(null);
		Coroutine.RunFrames(); // the first frame runs Start

		QuameLia_AuthenticateResponse login = new QuameLia_AuthenticateResponse();
		Run(scene, QuameLia_Services.Authenticate.Execute(int.Parse(args[0]), args[1], login));
		if (!login.success)
		{
			Console.WriteLine("Login failed.");
			return 1;
		}
		Console.WriteLine("Logged in as " + login.username);

		QuameLia_ServerListResponse list = new QuameLia_ServerListResponse();
		Run(scene, QuameLia_Services.Servers.GetServerList(list));
		foreach (ServerInfo server in list.servers)
			Console.WriteLine($"{server.name}  {server.ip}  {server.arena}  {server.max_players} players");
		return 0;
	}

	/// <summary>
	/// The scene's GameObject with its inspector values from settings.json; webServiceUrl, when given,
	/// replaces the one of the file.
	/// </summary>
	public static QuameLia_Services BuildScene(string webServiceUrl)
	{
		JsonElement settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json"))).RootElement;
		GameObject gameObject = new GameObject();
		Encryption encryption = gameObject.AddComponent<Encryption>();
		encryption.k = settings.GetProperty("k").GetString();
		encryption.iv = settings.GetProperty("iv").GetInt32();
		encryption.keySize = settings.GetProperty("keySize").GetInt32();
		encryption.cipherMode = Enum.Parse<CipherMode>(settings.GetProperty("cipherMode").GetString());
		encryption.paddingMode = Enum.Parse<PaddingMode>(settings.GetProperty("paddingMode").GetString());
		QuameLia_Services services = gameObject.AddComponent<QuameLia_Services>();
		services.webServiceUrl = webServiceUrl ?? settings.GetProperty("webServiceUrl").GetString();
		return services;
	}

	/// <summary>Starts the coroutine and runs frames until it has finished.</summary>
	public static void Run(MonoBehaviour host, IEnumerator routine)
	{
		Coroutine coroutine = host.StartCoroutine(routine);
		Coroutine.RunFrames(() => coroutine.isDone);
	}
}
