/*
 * Sends the user id and auth token to the authenticate endpoint; on success, it gives both stats
 * submitters the user id and the server's 'qr' and 'qd' values as their query URLs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuameLia_Authenticate : QuameLia_AbstractService {		
											  
	public  IEnumerator   Execute(int user_id, string auth_token, QuameLia_Response r) {
		Dictionary<string,string> content = new Dictionary<string,string>();
		content.Add("user_id", user_id.ToString());
		content.Add("auth_token", auth_token);
		yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "quamelia_authenticate", content, r));
		
		if (r.success){
			QuameLia_SubmitStats.queryId = user_id;
			QuameLia_SubmitStats.queryUrl = r.contentJson["qr"].str;
			QuameLia_SubmitClanStats.queryId = user_id;
			QuameLia_SubmitClanStats.queryUrl = r.contentJson["qd"].str;
		}
	}
}
