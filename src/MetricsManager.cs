using UnityEngine;

/// <summary>
/// Game metrics. The analytics service is not rebuilt: each event is only written to the log.
/// </summary>
public class MetricsManager {
	private static MetricsManager instance;
	public static MetricsManager Instance { get { if (instance == null) instance = new MetricsManager(); return instance; } }

	public void SendData(string key, string value) {
		Debug.Log("Metrics: " + key + " = " + value);
	}
}
