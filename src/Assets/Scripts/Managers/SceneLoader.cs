/*
 * Loads the main and stack scenes additively in the background while a splash is shown, and
 * activates both together. It then hides the splash, makes the main scene active, unloads the
 * loading scene and shows the game UI.
 */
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
        mainSceneLoadOperation = SceneManager.LoadSceneAsync((int)Scene.MAIN, LoadSceneMode.Additive);
        // With activation held back, the scene stays loaded but inactive at progress 0.9 until it
        // is released.
        mainSceneLoadOperation.allowSceneActivation = false;

        stackSceneLoadOperation = SceneManager.LoadSceneAsync((int)Scene.STACK, LoadSceneMode.Additive);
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

            // The block runs only once, because it waits for the splash to be fully hidden and
            // checks that no unload has started.
            if (!splash.IsClosing && !splash.IsVisible && unloadLoadingSceneOperation == null)
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex((int)Scene.MAIN));

                unloadLoadingSceneOperation = SceneManager.UnloadSceneAsync((int)Scene.LOAD);
                unloadLoadingSceneOperation.allowSceneActivation = true;
                GameManager.Instance.ShowUI();
            }
        }

        // Load progress is checked only once the splash has finished opening.
        if (!splash.IsOpening)
		{
			CheckSceneLoadProgress();
		}
	}

	#endregion // MonoBehaviour

	#region Private

	private void CheckSceneLoadProgress()
	{
		// Unity's async loads stop at 0.9 progress while activation is off. Both scenes are
		// released in the same frame once both reach that point.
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
