/*
 * Posts per-clan kill counts for a detail_id as a JSON object keyed by clan, along with the static
 * queryId and queryUrl values. Both are static, so every instance shares them. On success,
 * queryUrl is replaced by the reply's "qd" value, which the next submission sends back as "qd".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public	class QuameLia_SubmitClanStats : QuameLia_AbstractService {

    public static int queryId = 0;
    public static string queryUrl = "stats.php?v=1";

    public IEnumerator Execute(string detail_id, Dictionary<string, int> clanKills, QuameLia_Response r) {
        JSONObject requestParameters = new JSONObject(JSONObject.Type.OBJECT);
        requestParameters.AddField("qi", QuameLia_SubmitClanStats.queryId.ToString());
        requestParameters.AddField("qd", QuameLia_SubmitClanStats.queryUrl);
        requestParameters.AddField("detail_id", detail_id);

        JSONObject clanKillsJSON = new JSONObject(JSONObject.Type.OBJECT);
        foreach (string k in clanKills.Keys)
        {
            clanKillsJSON.AddField(k, clanKills[k]);
        }
        requestParameters.AddField("clan_kills", clanKillsJSON);

        yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "quamelia_submitclanstats", requestParameters, r));


        if (r.success)
        {
            QuameLia_SubmitClanStats.queryUrl = r.contentJson["qd"].str;
        }
    }
}
