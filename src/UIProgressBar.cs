/*
 * Horizontal bar that moves a handle and sizes a fill in proportion to progress, clamped to 0 to
 * 1. Progress is set either immediately or by a DOTween tween running at animationSpeed units of
 * progress per second. Both paths kill a playing tween first, so only one animation drives the
 * bar.
 */
using DG.Tweening;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public RectTransform handle;
    public RectTransform handleSlideArea;

    public RectTransform fill;
    public RectTransform fillArea;

    public float progress;

    private Tween _tween;

    public float animationSpeed = 2;
    
    public Tween SetProgressWithAnimation(float paramProgress, float delayToTarget, TweenCallback onComplete = null)
    {
        if (_tween != null && _tween.IsPlaying())
        {
            _tween.Kill();
        }

        var targetProgress = Mathf.Clamp01(paramProgress);
        // The duration scales with distance. For example, going from 0.2 to 0.8 at speed 2 takes
        // 0.3 seconds, plus the delay.
        _tween = DOTween.To(() => progress, p => SetProgress(p), targetProgress, Mathf.Abs(targetProgress-progress)/ animationSpeed).SetDelay(delayToTarget).OnComplete(onComplete);

        return _tween;
    }

    public void SetProgressDirectly(float paramProgress)
    {
        if (_tween != null && _tween.IsPlaying())
        {
            _tween.Kill();
        }

        SetProgress(paramProgress);
    }

    private void SetProgress(float paramProgress)
    {
        this.progress = Mathf.Clamp01(paramProgress);

        // The handle x and the fill width are both the area width times progress, so x 0 is taken
        // as the start of the area.
        handle.anchoredPosition = new Vector2(handleSlideArea.rect.width * progress, handle.anchoredPosition.y);
        fill.sizeDelta = new Vector2(fillArea.rect.width * progress, fill.sizeDelta.y);
    }
}
