using Scaleform;

// the loading screen (Preloader.swf): once it is up, the map and the UI movies are loaded
public class PreloaderMC : Movie {
	public static PreloaderMC instance = null;
	private CameraMovie parent;
	private Value root;

	public PreloaderMC(CameraMovie parent, SFManager sfmgr, SFMovieCreationParams cp)
		: base(sfmgr, cp) {
		this.parent = parent;
		instance = this;
	}

	public void OnRegisterSWFCallback(Value movieRef) {
		root = movieRef;
		root.Invoke("setProgress", 50);
		parent.CreateGameMC();
		parent.CreateUIMC();
	}

	public void UIReady() {
		root.Invoke("setProgress", 100);
	}
}
