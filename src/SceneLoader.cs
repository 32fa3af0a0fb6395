/*
 * Loads a scene additively through the Singleton instance, then unloads the previously active
 * scene if asked and announces the new scene through two static events. The coroutine waits
 * briefly, starts the async load and polls it each frame until done. The sceneLoaded handler
 * stores the resulting Scene in _loadedScene and unsubscribes itself, so each load adds exactly
 * one handler that removes itself. OnSceneLoaded then raises the events with that stored scene.
 * The events start with empty lambdas, so they can be invoked without a null check.
 */
using System;
using System.Collections;
using ObroVik; 
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : Singleton<SceneLoader>
{
    public static event Action<Scene> OnSceneVisible = (Scene s) => { };
    public static event Action<Scene> OnSceneReady = (Scene s) => { };


    private const string pathToResource = "SceneLoader";
    private string _sceneNameToLoad;
    private bool _withTransitionIn;
    private bool _withTransitionOut;
    private bool _unloadCurrentScene;
    private Scene _loadedScene;

    public static void LoadScene(string levelName, bool unloadCurrentScene, bool withTransitionOut, bool withTransitionIn)
    {
        SceneLoader sceneLoader = Singleton<SceneLoader>.Instance;

        sceneLoader.DoLoadScene(levelName, unloadCurrentScene, withTransitionOut, withTransitionIn);
    }
    
    private void DoLoadScene(string levelName, bool unloadCurrentLevel, bool withTransitionOut, bool withTransitionIn)
    {
        _sceneNameToLoad = levelName;
        _withTransitionOut = withTransitionOut;
        _withTransitionIn = withTransitionIn;
        _unloadCurrentScene = unloadCurrentLevel;

        _withTransitionOut = false;
        _withTransitionIn = false;
        if (_withTransitionOut)
        {
        }
        else
        {
            StartCoroutine(LoadSceneRoutine(_sceneNameToLoad));
        }
    }

    private void TransitionManager_TransitionEndEvent(bool isOpen)
    {
        if(!isOpen)
        {
            Singleton<SceneLoader>.Instance.StartCoroutine(LoadSceneRoutine(_sceneNameToLoad));
        }
        else
        {
            OnSceneVisible(_loadedScene);
        }
    }

    private IEnumerator LoadSceneRoutine(string sceneName)
    {
        // Subscribed per load; the handler removes itself on the first sceneLoaded it sees, so
        // repeated loads don't stack handlers.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;

        yield return new WaitForSeconds(0.1f);

        // Additive mode keeps the current scene loaded, which is why unloading is a separate
        // optional step afterwards.
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        while (!async.isDone)
        {
            yield return null;
        }

        OnSceneLoaded(sceneName);
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        _loadedScene = scene;

        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void OnSceneLoaded(string sceneName)
    {
        if(_unloadCurrentScene)
        {
            // Additive loading does not change the active scene, so this still names the scene
            // that was active before the load.
            SceneManager.UnloadScene(SceneManager.GetActiveScene().name);
        }

        // With a transition in, only readiness is announced here; visibility is left to the open
        // case of TransitionManager_TransitionEndEvent.
        if (_withTransitionIn)
        {
            OnSceneReady(_loadedScene);
        }
        else
        {
            OnSceneReady(_loadedScene);
            OnSceneVisible(_loadedScene);
        }
    }
}
