/*
 * Collects named counters and uploads them through SubmitStats. A loop started in Start sends any
 * pending counts, then waits 30 seconds. ForceSendStats sends at once and then restarts the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuameLia_Stats : QuameLia_AbstractService  {
	private readonly int UPDATE_RATE_SECONDS = 30;
	
	private readonly int DEFAULT_STAT_VALUE = 1;
	
	private Dictionary<string, int> stats = new Dictionary<string, int>();
		
	void Start() {
		StartCoroutine("MonitorSendStats");
	}
	
	private IEnumerator MonitorSendStats() {
		while (true) {
			yield return StartCoroutine(SendStats());
			yield return new WaitForSeconds(UPDATE_RATE_SECONDS); 
		}
	}
	
	private IEnumerator SendStats() {		 
		if (stats.Count > 0) {
			// Counts are copied and cleared before sending, so stats added during the request go
			// into the next batch; a failed send does not put this batch back.
			Dictionary<string, int> statsToSend = new Dictionary<string, int>(stats);
			stats.Clear();
			QuameLia_Response r = new QuameLia_Response();
			yield return StartCoroutine(QuameLia_Services.SubmitStats.Execute(statsToSend, r));
		}
	}
	
	public void AddStat(string n) {
		AddStat(n, DEFAULT_STAT_VALUE);
	}
	
	public void AddStat(string n, int v) {
		if (stats.ContainsKey(n)) {
			stats[n] += v;
		} else {
			stats.Add(n, v);
		}
	}
		
	public void ForceSendStats() {
		StartCoroutine(ForceSendStatsCoroutine());
	}
	
	public IEnumerator ForceSendStatsCoroutine() {
		// Stopping by name works only because the loop was started with its string name.
		StopCoroutine("MonitorSendStats");
		yield return SendStats();
		StartCoroutine("MonitorSendStats");
	}
}
