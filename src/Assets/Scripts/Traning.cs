using Scaleform;

// the tutorial: a step a state of TranStates, each with its text (ttr_STATE)
public class Traning {
	public static TranStates currentState = TranStates.END_TRANING;
	public static Value window, arrowFace, arrowMap;
	public static EntityBase host;
	public static int callCounter = 0;
	public static int callNedded = 1;

	public static bool isActive {
		get { return currentState != TranStates.NONE && currentState != TranStates.END_TRANING; }
	}

	// while the tutorial runs, no tourist walks out on their own
	public static bool mobLock {
		get { return isActive; }
	}

	// building waits for the tutorial's building steps
	public static bool lockBuild(string entName) {
		string step = currentState.ToString();
		return isActive && !(step.StartsWith("BUILD") || step.StartsWith("PETBUY") || step.StartsWith("DECORATE") || step.StartsWith("SHOPBUILD"));
	}

	public static void start() {
		if (!isActive)
			return;
		if (currentState == TranStates.HELLO_1)
			Harbor.cinematicInit();
		else
			Harbor.cinematicResume();
		show();
	}

	// true moves to the next step; false counts an action towards it
	public static void call(bool inc = false, string param = "") {
		if (!isActive)
			return;
		if (!inc && ++callCounter < callNedded)
			return;
		currentState++;
		callCounter = 0;
		Player.needResave = true;
		if (currentState == TranStates.END_TRANING) {
			window.Invoke("close");
			GUID.toAlert(-1);
			return;
		}
		show();
	}

	public static void cameraCall() {
		arrowMap.Invoke("show", true);
	}

	private static void show() {
		window.GetMember("txtText").SetMember("text", Language.GetValue("ttr_" + currentState.ToString()));
		window.Invoke(window.GetMember("isOpen").GetBool() ? "update" : "open");
	}
}
