/*
 * True when Unity reports any network reachability; no connection is actually tried.
 */
using UnityEngine;

public class Onliner {
	public static bool isOnline {
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}
}
