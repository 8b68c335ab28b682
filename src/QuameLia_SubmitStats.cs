/*
 * Posts a batch of counters with the current qi and qr values. On success it replaces queryUrl
 * with the server's new qr, so each batch sends back the value returned for the previous one.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class QuameLia_SubmitStats : QuameLia_AbstractService  {
	
	public static  int    queryId  = 0;
	public static  string queryUrl = "stats.php?v=1";
			
	public  IEnumerator   Execute(Dictionary<string,int> stats, QuameLia_Response r) {	
		JSONObject dataJson = new JSONObject(JSONObject.Type.OBJECT);
		dataJson.AddField("qi", queryId.ToString());
		dataJson.AddField("qr", queryUrl);
		
		JSONObject statsJson = new JSONObject(JSONObject.Type.OBJECT);
		foreach (string key in stats.Keys) {
			statsJson.AddField(key, stats[key]);
		}
		dataJson.AddField("stats", statsJson);
		yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "quamelia_submitstats", dataJson, r));
        
		if (r.success) {
			queryUrl = r.contentJson["qr"].str;
		}
	}
}
