/*
 * Reads a clan server's details from the reply's "detail" object. Only clanKills is cached: it
 * maps each key of "clan_kills" to its count truncated to int, while the other properties read
 * contentJson on every call.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuameLia_ClanServerDetailResponse : QuameLia_Response {
	private Dictionary<string,int> _clanKills = null;
    public Dictionary<string, int> clanKills
    {
        get
        {
			if(_clanKills==null) {
				_clanKills = new Dictionary<string, int>();
                foreach (string s in contentJson["detail"]["clan_kills"].keys)
                {
                    _clanKills.Add(s, (int)contentJson["detail"]["clan_kills"][s].n);
                }
			}
            
            return _clanKills;
        }
    }

    public string clanOwner
    {
        get
        {
            // The numeric owner id is cast to int before formatting, so 42.7 yields "42".
            return ((int)contentJson["detail"]["clan_owner"].n).ToString();
        }
    }

    public string originalName
    {
        get
        {
            return contentJson["detail"]["original_name"].str;
        }
    }

    public string password
    {
        get
        {
            if (contentJson["detail"].HasField("password"))
                return contentJson["detail"]["password"].str;
            else
                return "";
        }
    }

}
