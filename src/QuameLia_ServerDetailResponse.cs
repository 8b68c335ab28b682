/*
 * Exposes server detail fields from a parsed response: the password is read again on each access,
 * while the moderator id list and the IP-to-name ban map are built on first access and then
 * reused.
 */
using System.Collections.Generic;

public class QuameLia_ServerDetailResponse: QuameLia_Response {
	public string password {
		get { return contentJson["detail"]["password"].str; }
	}
	
	private List<int> _moderators = null;
	public List<int> moderators {
		get {
			if (_moderators == null) {
				_moderators = new List<int>();
				
				foreach (JSONObject p in contentJson["detail"]["moderators"]) {
					_moderators.Add((int)p.n);
				}
			}
			
			return _moderators;
		}
	}
	
	private Dictionary<string, string> _banDict = null;
	public Dictionary<string, string> banDict {
		get {
			if (_banDict == null) {
				_banDict = new Dictionary<string, string>();
			
				foreach (JSONObject p in contentJson["detail"]["banlist"]) {
					// Keys are IP strings, so a repeated ip_adress makes Dictionary.Add throw.
					_banDict.Add(p["ip_adress"].str, p["name"].str);
				}
			}
			
			return _banDict;
		}
	}
}
