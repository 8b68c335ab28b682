/*
 * Builds the server list lazily from the "servers" entries of contentJson on first read, then
 * returns that cached list on every later read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuameLia_ServerListResponse : QuameLia_Response
{
	/* 
	 * Holder
	 */ 
	private List<ServerInfo> _servers = null;
	
	/*
	 * Getters
	 */
	public List<ServerInfo> servers {
		get {
			if(_servers == null){
				_servers = new List<ServerInfo>();
				foreach (JSONObject serverJSON in contentJson["servers"]) {
					// Non-container entries are skipped, and an entry whose ServerInfo constructor
					// throws is logged and dropped, so one bad entry doesn't lose the rest.
					try {
						if(serverJSON.isContainer){	
							ServerInfo serverInfo = new ServerInfo(serverJSON);			
							_servers.Add(serverInfo);
						}
					} catch(Exception ex) {
						Debug.LogError("Encountered error while loading server list: " + ex.ToString());
					}
				}
			}
			
			return _servers;
		}
	}
	
}
