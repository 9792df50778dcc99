// Stand-in for UnityEngine.SceneManagement (Unity engine, not available here): only imported by the game, so the namespace holds just its manager class.
namespace UnityEngine.SceneManagement {
	public static class SceneManager { }
}
