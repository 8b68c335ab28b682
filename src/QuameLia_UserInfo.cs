using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuameLia_UserInfo : QuameLia_AbstractService {
		
	/// <summary>
	/// Fetches a player's profile; parse the result with QuameLia_UserInfoResponse.
	/// </summary>
	public  IEnumerator   Execute(int user_id, QuameLia_Response r) {
		Dictionary<string,string> content = new Dictionary<string,string>();
		content.Add("user_id", user_id.ToString());
		yield return StartCoroutine(Send(QuameLia_Services.WebServiceUrl + "quamelia_userinfo", content, r));
	}
}
