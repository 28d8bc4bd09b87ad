/*
 * Exposes the latest instance globally and runs a first-open analytics check on wake.
 */
using UnityEngine;

public class GameCtrl : MonoBehaviour
{
	public static GameCtrl Instance { get; private set; }
	
	void Awake() {
		Instance = this;
        FirebaseUtil.CheckFirstOpen();
	}
}
