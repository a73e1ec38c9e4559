/*
 * Wires the main menu's two buttons during composition: start loads the configured next scene
 * through the scene transition service, and exit quits the application. Shutdown removes these
 * runtime listeners again.
 */
using System;
using System.Threading.Tasks;
using DrameLor.Framework.Core.Lifecycle;
using DrameLor.Framework.Core.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuRoot : FrameworkRoot, IComposable, IShutdownable
{
    [SerializeField] private string _nextLevelSceneName;
    
    [SerializeField] private Button _startButton;
    [SerializeField] private Button _exitButton;

    private SceneTransitionService _sceneTransitionService;

    public void Compose()
    {
        // The transition service is optional; without it the start button does nothing, because
        // LoadScene returns early.
        if (Context.TryGetService(out SceneTransitionService sceneTransitionService))
        {
            _sceneTransitionService = sceneTransitionService;
        }
        
        // The lambda discards the returned task, so a failed load surfaces only through the error
        // log in LoadScene.
        _startButton.onClick.AddListener(() => TryLoadNextLevel());
        _exitButton.onClick.AddListener(Application.Quit);
    }

    public async Task TryLoadNextLevel()
    {
        await LoadScene(_nextLevelSceneName);
    }

    public async Task LoadScene(string name)
    {
        if (_sceneTransitionService == null)
        {
            return;
        }
        SceneTransitionResult result = await _sceneTransitionService.LoadSceneAsync(name);
        if (!result.Success)
        {
            Debug.LogError($"Failed to load scene: {result.Error}");
        }
    }

    public void Shutdown()
    {
        _startButton.onClick.RemoveAllListeners();
        _exitButton.onClick.RemoveAllListeners();
    }
}
