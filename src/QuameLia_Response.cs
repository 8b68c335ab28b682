/*
 * Holds the result of a service call and gives typed views of its JSON content; the derived
 * getters read contentJson, so use them only after the request coroutine has finished.
 */
using System.Collections.Generic;

public class QuameLia_Response {
	public bool success = false;
	public JSONObject contentJson = null;
}

public class QuameLia_AuthenticateResponse : QuameLia_Response
{
	public string username {
		get {
			// Returns an empty string when there is no content or no username field, using
			// JSONObject's implicit bool test.
			return (contentJson && contentJson["username"]) ? contentJson["username"].str : "";
		}
	}
	
	public string memberLevel {
		get {
			return (contentJson && contentJson["member_level"]) ? contentJson["member_level"].str : "";
		}	
	}

}

public class QuameLia_UserInfoResponse : QuameLia_Response
{
	
	public class ClanInfo {
		public int id;
		public string title;
		public string photoUrl;
	}
	
	private List<string> _friends=null;
	private List<ClanInfo> _clans=null;
	
	public string username {
		get {
			return contentJson["username"].str;
		}
	}
	
	public List<string> friends {
		get {
			// Built once on first access and cached, so later changes to contentJson do not show
			// up here.
			if (_friends==null)
			{
				_friends = new List<string>();
				foreach (JSONObject value in contentJson["friends"])
				{
					_friends.Add(value.str);
				}
			}
			return _friends;
		}
	}
	
	public List<ClanInfo> clans {
		get {
			if (_clans==null)
			{
				_clans = new List<ClanInfo>();
				foreach (JSONObject value in contentJson["clans"])
				{
					ClanInfo ci = new ClanInfo();
					ci.id = (int)value["id"].n;
					ci.title = value["title"].str;
					ci.photoUrl = value["photo_url"].str;
					_clans.Add(ci);
				}
			}
			return _clans;
		}
	}
	
	public string avatarUrl {
		get {
			return contentJson["user_vars"]["avatar_url"].str;
		}
	}
	
	public bool isClanServer {
		get {
			// A missing flag means false; only the string "1" counts as true.
			if (contentJson["is_clan_server"] == null) return false;
			return contentJson["is_clan_server"].str == "1";
		}
	}
}
