// Plain stand-ins for the outside services that this machine cannot reach: each prints what it is asked.
using System;
using System.Collections;

// Facebook sign-in: never signed in here, so myAcc stays null and login is refused.
public class FBProc {
	public static FBProc instance = new FBProc();
	public object myAcc = null;
	public void unSerialize() { }
	public void login() { Console.WriteLine("facebook: login refused (no sign-in service)"); }
	public void PostScore() { Console.WriteLine("facebook: post score"); }
	public void inviteFriends(string ids) { Console.WriteLine("facebook: invite " + ids); }
	public void doPost(string kind, string text, string picture, string link, string linkName, string caption, string description) {
		Console.WriteLine("facebook: post " + kind + ": " + text);
	}
}

// Google Play billing: every purchase ends unpaid and grants nothing.
public class AMListener {
	public static AMListener instance = new AMListener();
	public void purchase(string item) { Console.WriteLine("billing: purchase " + item + ": unpaid"); }
}

// Amazon in-app billing: every purchase ends unpaid and grants nothing.
public class AmazonIAPEventListener {
	public static AmazonIAPEventListener instance = new AmazonIAPEventListener();
	public void purchase(string item) { Console.WriteLine("amazon billing: purchase " + item + ": unpaid"); }
}

// Tapjoy ads.
public static class TapJoyInit {
	public static void init() { Console.WriteLine("tapjoy: init"); }
}

public static class TapjoyPlugin {
	public static void ShowOffers() { Console.WriteLine("tapjoy: offer wall"); }
}

public class TapjoyEvent {
	public string name;
}

// Flurry analytics: str/num/gNum/gTime format one parameter each, log prints the event.
public static class NerdFlurry {
	static DateTime started = DateTime.Now;
	public static string str(string name, string value) { return name + "=" + value + ";"; }
	public static string num(string name, int value) { return name + "=" + value + ";"; }
	public static string gNum(string name, int value) { return name + "=" + (value < 10 ? value.ToString() : (value / 10 * 10) + "+") + ";"; }
	public static string gTime(string name, long seconds) { return name + "=" + (seconds / 60) + "m;"; }
	public static string totalTime() { return gTime("Total time", (long)(DateTime.Now - started).TotalSeconds); }
	public static void log(string eventName, string parameters, bool timed = false) {
		Console.WriteLine("flurry: " + eventName + " " + parameters);
	}
}

// The statistics service.
public static class StatisticsCollector {
	public static IEnumerator Init(string appName) {
		Console.WriteLine("statistics: init " + appName);
		yield break;
	}
}
