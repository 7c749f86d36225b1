using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills one challenge card with a header showing the order id, a progress bar and the description.
/// The two short overloads pass the same value as start and target with no delay. The full overload
/// can snap the bar to lastProgress first, then animates it to targetProgress after delayToTarget.
/// A new challenge's header pulses between full and 0.9 scale until the next call.
/// </summary>
public class UIChallengeInfoPanel : MonoBehaviour
{
    public Text headerText;
    public UIProgressBar progressBar;
    public Text detailText;

    private Tween newChallengeTween;

    public void SetContent(ChallengeBase challenge, bool isNew)
    {
        SetContent(challenge, challenge.progress, challenge.progress, isNew, 0);
    }

    public void SetContent(ChallengeBase challenge, int progress, bool isNew)
    {
        SetContent(challenge, progress, progress, isNew, 0);
    }

    public void SetContent(ChallengeBase challenge, int? lastProgress, int targetProgress, bool isNew, float delayToTarget)
    {
        if (challenge != null)
        {
            // 停止动画
            if (newChallengeTween != null && newChallengeTween.IsPlaying())
            {
                // Stopping the pulse and resetting the scale keeps a reused card from staying
                // shrunk or pulsing when it is shown as not new.
                newChallengeTween.Kill();
            }
            headerText.transform.localScale = Vector3.one;

            // 内容设定
            if (isNew)
            {
                headerText.text = string.Format(LocalizationManager.Instance.LocalizationString("新挑战 {0}"), challenge.orderId);
                newChallengeTween = headerText.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1)
                    .SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                headerText.text = string.Format(LocalizationManager.Instance.LocalizationString("挑战 {0}"), challenge.orderId);
            }
            if (lastProgress != null)
            {
                // The float cast avoids integer division, so 3 of a target of 10 gives 0.3 rather
                // than 0. A null lastProgress leaves the bar where it was, and only the animation
                // runs.
                progressBar.SetProgressDirectly((float)lastProgress / challenge.target);
            }
            progressBar.SetProgressWithAnimation((float)targetProgress / challenge.target, delayToTarget);
            detailText.text = challenge.description;
        }
        else
        {
            // A null challenge clears both texts and empties the bar without animation.
            headerText.text = string.Empty;
            progressBar.SetProgressDirectly(0);
            detailText.text = string.Empty;
        }
    }
}
