using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen black overlay that the level fades in from.
/// </summary>
public class ScreenFade : MonoBehaviour
{
    [SerializeField] private Image _overlay;

    private Tween _tween;

    public void Initialize()
    {
        _overlay.color = Color.black;
        _overlay.gameObject.SetActive(true);
    }

    /// <summary>
    /// The overlay is hidden once it is fully transparent.
    /// </summary>
    public void FadeOut(float duration)
    {
        _tween?.Kill();
        _tween = _overlay.DOFade(0f, duration)
            .OnComplete(() => _overlay.gameObject.SetActive(false));
    }

    private void OnDestroy()
    {
        _tween?.Kill();
    }
}
