/*
 * Wraps server-management web calls as Unity coroutines. Each method packs its arguments into a
 * string dictionary, appends an endpoint name to QuameLia_Services.WebServiceUrl and yields on the
 * coroutine started from Send, so a caller that yields on it resumes only after that request
 * coroutine ends. The caller's response object r is passed to Send with the data. The class
 * declares no fields, so the calls carry no state between them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuameLia_Servers: QuameLia_AbstractService {
	/// <summary>
	/// Sends an empty dictionary, so the endpoint name alone picks the request.
	/// </summary>
	public IEnumerator GetServerList(QuameLia_Response r) {
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_getserverlist", new Dictionary<string, string>(), r)
        );
	}
	
	/// <summary>
	/// Same as GetServerList except for the endpoint name.
	/// </summary>
	public IEnumerator GetClanServerList(QuameLia_Response r) {
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_getclanserverlist", new Dictionary<string, string>(), r)
        );
	}
	
	/// <summary>
	/// Numeric arguments are sent as their ToString text, e.g. max_players 16 becomes "16"; every
	/// value travels as a string in the request JSON.
	/// </summary>
	public IEnumerator AddServer(int owner_user_id, string auth_token, string name, string arena, int max_players, string ip, string game_mode, int ping_limit, QuameLia_AddServerResponse r) {
        // Dictionary.Add throws on a repeated key, so each request field name appears once.
        var data = new Dictionary<string, string>();
        data.Add("owner_user_id", owner_user_id.ToString());
        data.Add("auth_token", auth_token);
        data.Add("name", name);
        data.Add("arena", arena);
        data.Add("max_players", max_players.ToString());
        data.Add("ip", ip);
        data.Add("game_mode", game_mode);
        data.Add("ping_limit", ping_limit.ToString());
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_addserver", data, r)
        );
	}
	
	/// <summary>
	/// Takes a password instead of an owner id and token. It otherwise sends the same server fields
	/// as AddServer, to a different endpoint.
	/// </summary>
	public IEnumerator AddClanServer(string password, string name, string arena, int max_players, string ip, string game_mode, int ping_limit, QuameLia_AddServerResponse r) {
        var data = new Dictionary<string, string>();
        data.Add("password", password);
        data.Add("name", name);
        data.Add("arena", arena);
        data.Add("max_players", max_players.ToString());
        data.Add("ip", ip);
        data.Add("game_mode", game_mode);
        data.Add("ping_limit", ping_limit.ToString());
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_addclanserver", data, r)
        );
    }
	
	/// <summary>
	/// The server id travels under the key "_id", the key most of these methods use for the record
	/// they act on.
	/// </summary>
	public IEnumerator RemoveServer(int owner_user_id, string auth_token, string server_id, QuameLia_Response r) {
        var data = new Dictionary<string, string>();
        data.Add("owner_user_id", owner_user_id.ToString());
        data.Add("auth_token", auth_token);
        data.Add("_id", server_id);
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_removeserver", data, r)
        );
	}
	
	public IEnumerator GetServerDetail(string detail_id, QuameLia_Response r) {
        var data = new Dictionary<string, string>();
        data.Add("_id", detail_id);
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_getserverdetail", data, r)
        );
	}
	
	public IEnumerator GetClanServerDetail(string detail_id, QuameLia_Response r) {
        var data = new Dictionary<string, string>();
        data.Add("_id", detail_id);
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_getclanserverdetail", data, r)
        );
	}
	
	/// <summary>
	/// The field name is chosen by the caller. For example, field "name" and val "Arena 2" add the
	/// entry "name" → "Arena 2". If field is "user_id", "auth_token" or "_id", Dictionary.Add
	/// throws before any request is sent.
	/// </summary>
	public IEnumerator SetServerVar(int user_id, string auth_token, string server_id, string field, string val, QuameLia_Response r) {
        var data = new Dictionary<string, string>();
        data.Add("user_id", user_id.ToString());
        data.Add("auth_token", auth_token);
        data.Add("_id", server_id);
        data.Add(field, val);
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_changeservervar", data, r)
        );
	}
	
	/// <summary>
	/// Same shape as SetServerVar, with a detail id under "_id" and a different endpoint, so the
	/// same three field names would collide.
	/// </summary>
	public IEnumerator SetDetailVar(int user_id, string auth_token, string detail_id, string field, string val, QuameLia_Response r) {
        var data = new Dictionary<string, string>();
        data.Add("user_id", user_id.ToString());
        data.Add("auth_token", auth_token);
        data.Add("_id", detail_id);
        data.Add(field, val);
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_changedetailvar", data, r)
        );
	}
	
	/// <summary>
	/// The new moderator's id is sent as text, for example 42 becomes "42".
	/// </summary>
	public IEnumerator AddModerator(int user_id, string auth_token, string server_id, int new_moderator_id, QuameLia_Response r) {
        var data = new Dictionary<string, string>();
        data.Add("user_id", user_id.ToString());
        data.Add("auth_token", auth_token);
        data.Add("_id", server_id);
        data.Add("new_moderator_id", new_moderator_id.ToString());
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_addmoderator", data, r)
        );
	}
	
	/// <summary>
	/// The key is "moderator_id" here, while AddModerator uses "new_moderator_id".
	/// </summary>
	public IEnumerator RemoveModerator(int user_id, string auth_token, string server_id, int moderator_id, QuameLia_Response r) {
        var data = new Dictionary<string, string>();
        data.Add("user_id", user_id.ToString());
        data.Add("auth_token", auth_token);
        data.Add("_id", server_id);
        data.Add("moderator_id", moderator_id.ToString());
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_removemoderator", data, r)
        );
	}

	/// <summary>
	/// Acts on a detail id rather than a server id. "ip_adress" is spelled the same as the key that
	/// QuameLia_ServerDetailResponse reads from banlist entries.
	/// </summary>
	public IEnumerator AddBan(int user_id, string auth_token, string detail_id, string name, string ip_adress, QuameLia_Response r) {
		var data = new Dictionary<string, string>();
		data.Add("user_id", user_id.ToString());
		data.Add("auth_token", auth_token);
		data.Add("_id", detail_id);
		data.Add("name", name);
		data.Add("ip_adress", ip_adress);
		
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_addban", data, r)
        );
	}

	/// <summary>
	/// Sends only the IP and no name, matching the ban map in the detail response, which is keyed
	/// by IP.
	/// </summary>
	public IEnumerator RemoveBan(int user_id, string auth_token, string detail_id, string ip_adress, QuameLia_Response r) {
		var data = new Dictionary<string, string>();
		data.Add("user_id", user_id.ToString());
		data.Add("auth_token", auth_token);
		data.Add("_id", detail_id);
		data.Add("ip_adress", ip_adress);
		
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_removeban", data, r)
        );
	}

	/// <summary>
	/// Uses the key "detail_id" instead of "_id" and sends no user id or token.
	/// </summary>
	public IEnumerator UpdateClanServer(string detail_id, QuameLia_Response r) {
		var data = new Dictionary<string, string>();
		data.Add("detail_id", detail_id);
		
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_clanserverupdate", data, r)
        );
	}
	
	/// <summary>
	/// Sends no credentials. Only a field named "_id" would collide and make Dictionary.Add throw.
	/// </summary>
	public IEnumerator SetClanDetailVar(string detail_id, string field, string val, QuameLia_Response r) {
        var data = new Dictionary<string, string>();
        data.Add("_id", detail_id);
        data.Add(field, val);
        
		yield return StartCoroutine(
            Send(QuameLia_Services.WebServiceUrl + "quamelia_changeclandetailvar", data, r)
        );
	}

}
