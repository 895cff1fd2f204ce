using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour 
{
	#region Fields

    [SerializeField]
    private AnimatedUIElement splash;

	private AsyncOperation mainSceneLoadOperation;
	private AsyncOperation stackSceneLoadOperation;
    private AsyncOperation unloadLoadingSceneOperation;
    
    private bool unloadSceneNextFrame;

	#endregion // Fields

	#region MonoBehaviour

    public void Start()
	{
        mainSceneLoadOperation = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);        // MainScene
        mainSceneLoadOperation.allowSceneActivation = false;

        stackSceneLoadOperation = SceneManager.LoadSceneAsync(2, LoadSceneMode.Additive);       // StackScene
        stackSceneLoadOperation.allowSceneActivation = false;

        splash.Show();
	}

	private void Update() 
	{
        if (unloadSceneNextFrame)
        {
            if (!splash.IsClosing && splash.IsVisible)
            {
                splash.Hide();
            }

            if (!splash.IsClosing && !splash.IsVisible && unloadLoadingSceneOperation == null)
            {
                var mainScene = SceneManager.GetSceneByBuildIndex(1);
                SceneManager.SetActiveScene(mainScene);

                unloadLoadingSceneOperation = SceneManager.UnloadSceneAsync(0);
                unloadLoadingSceneOperation.allowSceneActivation = true;
                GameManager.Instance.ShowUI();
            }
        }

        if (!splash.IsOpening)
		{
			CheckSceneLoadProgress();
		}
	}

	#endregion // MonoBehaviour

	#region Private

	private void CheckSceneLoadProgress()
	{
		if (!mainSceneLoadOperation.allowSceneActivation && mainSceneLoadOperation.progress >= 0.9f &&
		    !stackSceneLoadOperation.allowSceneActivation && stackSceneLoadOperation.progress >= 0.9f)
		{
			stackSceneLoadOperation.allowSceneActivation = true;
			mainSceneLoadOperation.allowSceneActivation = true;
		}

        if (stackSceneLoadOperation.isDone && mainSceneLoadOperation.isDone)
        {
            unloadSceneNextFrame = true;
        }
	}

	#endregion // Private
}
