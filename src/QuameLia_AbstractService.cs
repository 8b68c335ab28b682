/*
 * Base for the web-service components: each Send overload turns its arguments into JSON and passes
 * them to the four-argument form. That form posts the JSON as a 'content' form field run through
 * Encryption.EncryptString, adds an optional PNG texture, and fills the caller's QuameLia_Response
 * once the request finishes. Callers yield on the coroutine, then read r.success and
 * r.contentJson.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class QuameLia_AbstractService : MonoBehaviour {
	

	
	protected IEnumerator Send(string url, Dictionary<string,string> content, QuameLia_Response r) {
		JSONObject contentJson = new JSONObject(content);
		yield return StartCoroutine(Send(url, contentJson, r));
	}
	
	protected IEnumerator Send(string url, JSONObject contentJson, QuameLia_Response r) {
		yield return StartCoroutine(Send(url, contentJson, null, r));
	}
	
	protected IEnumerator Send(string url, Dictionary<string,string> content, Texture2D tex, QuameLia_Response r) {
		JSONObject contentJson = new JSONObject(content);
		yield return StartCoroutine(Send(url, contentJson, tex, r));
	}
	
	/// <summary>
	/// Only this overload talks to the network; the others wrap a dictionary in JSON or pass a null
	/// texture.
	/// </summary>
	protected IEnumerator Send(string url, JSONObject contentJson, Texture2D tex, QuameLia_Response r) {
		string content = contentJson.print();
		if( Application.isEditor )
		{
			Debug.Log("SENDING:" + content + " TO: " + url);
		}
		WWWForm form = new WWWForm();
		form.AddField("content", Encryption.EncryptString(content));
		if (tex != null){
			form.AddBinaryData("tex", tex.EncodeToPNG());
		}
		
		WWW www = new WWW(url, form);
		yield return www;
		
		if( Application.isEditor )
		{
			Debug.Log("RECEIVED: " + www.text);
		}
		
		try {
			// An error or an empty body sets success to false and leaves contentJson as it was.
			if (www.error == null && www.text != "")
			{
				JSONObject reply = new JSONObject(www.text);
				// success is true only when the reply's numeric success field is exactly 1.
				r.success = reply["success"].n == 1;
				if (reply.HasField("content") && reply["content"] != null) //success will have content
				{
					r.contentJson = new JSONObject(Encryption.DecryptString(reply["content"].str));
				} else {//error---
					r.contentJson = reply;
				}
			}
			else 
			{
				r.success = false;
				if (www.error != null)
					Debug.LogError(www.error);
				else 
					Debug.LogError("Empty response");
			}
				
		
		} catch (JSONException e) {
			// If the success field is missing or decryption fails, the exception lands here, so it
			// is logged and reported as a failure instead of escaping the coroutine.
			r.success = false;
			Debug.LogError("Send Exception: " + e);
		} catch (System.Exception e) {
			r.success = false;
			Debug.LogError("Send Exception: " + e);
		}
	}
}
