/// <summary>
/// The scene the game goes to once Common has played its loading step (SceneManager.OpenLoading).
/// </summary>
public static class BootSceneChecker
{
	public static SceneManager.Scene m_StartScene = SceneManager.Scene.OutGame;
}
