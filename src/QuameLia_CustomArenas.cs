/*
 * Defines the shared failure-reason response, the server-info reply and the web calls that fetch
 * and save custom arenas. Each call packs its arguments into a string parameter dictionary and
 * waits on Send with the supplied response, whose success it then checks. SaveArena takes several
 * steps: it posts the arena JSON and copies the returned id into the arena. It then uploads the
 * height, splat and detail textures one request at a time, stopping at the first failed upload and
 * copying that failure into the main response.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class QuameLia_ReasonResponse : QuameLia_Response
{
    /// <summary>
    /// This is only filled when success is false.
    /// </summary>
    public string reason
    {
        get
        {
            // Without content there is nothing to read, so an empty string is returned.
            if (contentJson == null)
                return "";

            // A successful response always reports an empty reason, even if its content carries a
            // "reason" field.
            return success ? "" : contentJson["reason"].str;
        }

        set
        {
            // The setter creates the content object when it is missing, so a reason can be
            // recorded on a response with no content. It does not change success, so callers set
            // that separately, as SaveArena does.
            if (contentJson == null)
                contentJson = new JSONObject(JSONObject.Type.OBJECT);

            contentJson.AddField("reason", value);
        }
    }
}

public class QuameLia_AddServerResponse : QuameLia_ReasonResponse
{
    private ServerInfo _server = null;
    public ServerInfo server
    {
        get
        {
            if (_server == null)
                _server = new ServerInfo(contentJson["server"]);

            return _server;
        }
    }
}

/// <summary>
/// Contains server information
/// </summary>
public class ServerInfo
{
    public string id = "";
    public string ip = "";
    public int owner_user_id = -1;
    public string name = "";
    public int max_players = 0;
    public string arena = "";
    public string game_mode = "";
    public int ping_limit = 0;
    public string detail_id = "";

    public ServerInfo(JSONObject serverJson)
    {
        // A missing or malformed field throws partway through; the error is logged, fields read
        // before it keep their parsed values and the rest keep their defaults.
        try
        {
            id = serverJson["_id"].str;
            ip = serverJson["ip"].str;
            // owner_user_id is the only field checked for presence; without it the id stays -1.
            if (serverJson.HasField("owner_user_id"))
                owner_user_id = (int)serverJson["owner_user_id"].n;
            name = serverJson["name"].str;
            arena = serverJson["arena"].str;
            max_players = (int)serverJson["max_players"].n;
            game_mode = serverJson["game_mode"].str;
            ping_limit = (int)serverJson["ping_limit"].n;
            detail_id = serverJson["detail_id"].str;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }
}

/// <summary>
/// Manage arena customization
/// </summary>
public class QuameLia_CustomArenas : QuameLia_AbstractService
{
    /// <summary>
    /// Gets a user's custom arenas
    /// </summary>
    /// <param name="owner_user_id">The id of the owner and the user requesting the data.</param>
    /// <param name="r">The response object. Should be based on QuameLia_UserArenasResponse.</param>
    public IEnumerator GetUserArenas(int owner_user_id, QuameLia_UserArenasResponse r)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("owner_user_id", owner_user_id.ToString());

        yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "custom_arenas/GetUserArenas", parameters, r));
    }

    /// <summary>
    /// Gets a specific arena
    /// </summary>
    /// <param name="arenaId">The id of the arena to get.</param>
    /// <param name="r">The response object. Should be based on QuameLia_ArenaResponse.</param>
    public IEnumerator GetArena(string arenaId, QuameLia_ArenaResponse r)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("arena_id", arenaId);

        yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "custom_arenas/GetArena", parameters, r));
    }

    /// <summary>
    /// Saves a user arena
    /// </summary>
    /// <param name="owner_user_id">The id of the owner and the user requesting.</param>
    /// <param name="auth_token">The authorization token of the user</param>
    /// <param name="customArenaInfo">The new arena data</param>
    /// <param name="r">The response object. Should be based on QuameLia_SaveArenaResponse.</param>
    /// <returns></returns>
    public IEnumerator SaveArena(int owner_user_id, string auth_token, CustomArenaInfo customArenaInfo, QuameLia_SaveArenaResponse r)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("owner_user_id", owner_user_id.ToString());
        parameters.Add("auth_token", auth_token);
        // Each double quote in the arena JSON is escaped with a backslash before sending, e.g.
        // {"name":"a"} becomes {\"name\":\"a\"}.
        parameters.Add("custom_arena_json", customArenaInfo.ToJSON().ToString().Replace("\"", "\\\""));
        

        yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "custom_arenas/SaveArena", parameters, r));
        // Texture uploads run only after the arena itself is saved, because each upload sends the
        // arena_id the save returned.
        if (r.success)
        {
            // The id is written back into the caller's object, so later ToJSON calls on it include
            // "_id".
            customArenaInfo.id = r.arena_id;

            if (customArenaInfo.terrain != null)
            {
                parameters = new Dictionary<string, string>();
                parameters.Add("owner_user_id", owner_user_id.ToString());
                parameters.Add("auth_token", auth_token);
                parameters.Add("arena_id", customArenaInfo.id);
                parameters.Add("tex_type", "height");
                // One sub-response is reused for every texture upload, and only the latest
                // upload's result is checked.
                QuameLia_ReasonResponse sub_r = new QuameLia_ReasonResponse();
                yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "custom_arenas/SaveArenaTex", parameters, 
                                                customArenaInfo.terrain.heightTexture, sub_r));

                // A failed height upload skips all splat and detail uploads.
                if (!sub_r.success)
                {
                    r.success = false;
                    r.reason = sub_r.reason;
                }
                else
                {
                    for (int i = 0; i < customArenaInfo.terrain.splatTextures.Count; i++)
                    {
                        // Texture slots are numbered from 1, e.g. the first splat texture goes up
                        // as "splat1"; the parameters dictionary is reused and only tex_type
                        // changes between uploads.
                        parameters["tex_type"] = "splat" + (i + 1);
                        yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "custom_arenas/SaveArenaTex", parameters, 
                                                        customArenaInfo.terrain.splatTextures[i], sub_r));

                        if (!sub_r.success)
                        {
                            r.success = false;
                            r.reason = sub_r.reason;
                            yield break;
                        }
                    }

                    for (int i = 0; i < customArenaInfo.terrain.detailTextures.Count; i++)
                    {
                        parameters["tex_type"] = "detail" + (i + 1);
                        yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "custom_arenas/SaveArenaTex", parameters, 
                                                        customArenaInfo.terrain.detailTextures[i], sub_r));

                        if (!sub_r.success)
                        {
                            r.success = false;
                            r.reason = sub_r.reason;
                            // This leaves the final loop, and nothing follows it, so it ends the
                            // uploads just as the yield break above does.
                            break;
                        }
                    }
                }
            }
        }
    }

}
