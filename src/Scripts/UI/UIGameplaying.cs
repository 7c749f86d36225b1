/*
 * Drives the in-game HUD through message-bus events that Start subscribes to and OnDestroy
 * unsubscribes from. Score events rewrite two score texts, their effect copies and a background
 * text, and play a pop-and-fade on the effect copies; TOGGLE_SCORE shows or hides all of them
 * together. A magnet event shows an item icon and a countdown image, and Update drains a shared
 * 8-second timer (_itemTriggered, _leftTime, _itemDuration) until both are hidden again. A
 * challenge-complete event slides a tip banner down into view and back up.
 */
using System.Collections;
using DG.Tweening;
using Scripts.Core.Message;
using Scripts.Core.Resource;
using UnityEngine;
using UnityEngine.UI;
using Messages = Scripts.Core.Message.Messages;

namespace Scripts.UI
{
    public class UIGameplaying : MonoBehaviour
    {
        /// <summary>
        /// ScoreChanged and ToggleScore only touch indices 0 and 1, so this array and
        /// _txtScoreEffect need at least two entries each.
        /// </summary>
        public Text[] _txtScore;

        public Text _txtScoreBg;

        public Text[] _txtScoreEffect;

        public Image _item;

        public Image _countDown;

        public RectTransform challengeCompletedTipRectTransform;
        private bool _itemTriggered;

        /// <summary>
        /// Seconds left on the magnet countdown. MagnetTriggered sets it to 8 and Update subtracts
        /// deltaTime each frame.
        /// </summary>
        private float _leftTime = 8f;

        /// <summary>
        /// Denominator of the countdown fill ratio in Update.
        /// </summary>
        private float _itemDuration = 8f;
        private DG.Tweening.Sequence _itemSeq;

        public GameObject _lightScorePanel;
        public GameObject _darkScorePanel;

        private void Start()
        {
            MessageHandler.Instance.addListener<bool>(Messages.SCORE_CHANGED, ScoreChanged);
            MessageHandler.Instance.addListener<bool>(Messages.TOGGLE_SCORE, ToggleScore);
            MessageHandler.Instance.addListener<bool>(Messages.MAGNET_TRIGGERED, MagnetTriggered);
            MessageHandler.Instance.addListener<bool>(Messages.CHALLENGE_COMPLETE, OnChallengeComplete);
         
            // Only the Others language swaps in the English tip image; for any other language the
            // image already on the component is kept.
            if(LocalizationManager.Instance.Language == LocalizationManager.SystemLanguage.Others)
            {
                AssetRef.SetImage(challengeCompletedTipRectTransform.GetComponent<Image>(), "Prefab/Titles/challenge_complete_en");
            }

            // Only LIGHT shows the light panel; every other mode shows the dark one.
            if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _lightScorePanel.SetActive(true);
                _darkScorePanel.SetActive(false);
            }
            else
            {
                _lightScorePanel.SetActive(false);
                _darkScorePanel.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            MessageHandler.Instance.removeListener<bool>(Messages.SCORE_CHANGED, ScoreChanged);
            MessageHandler.Instance.removeListener<bool>(Messages.TOGGLE_SCORE, ToggleScore);
            MessageHandler.Instance.removeListener<bool>(Messages.MAGNET_TRIGGERED, MagnetTriggered);
            MessageHandler.Instance.removeListener<bool>(Messages.CHALLENGE_COMPLETE, OnChallengeComplete);
            // Kills the looping blink, since it has no end of its own once this HUD is gone.
            if (_itemSeq != null) _itemSeq.Kill();
        }
        
        private void OnChallengeComplete(object[] args)
        {
            // The tip is skipped unless GameManager.isGameStart is true.
            if (GameManager.isGameStart)
            {
                StartCoroutine(this.ShowChallengeCompletedTip());
            }
        }

        private IEnumerator ShowChallengeCompletedTip()
        {
            // Puts the banner one rect height above y 0 before it slides in. For example, a height
            // of 120 starts it at y 120.
            challengeCompletedTipRectTransform.anchoredPosition = new Vector2(challengeCompletedTipRectTransform.anchoredPosition.x, challengeCompletedTipRectTransform.rect.height);

            // Only this exact resolution rests the banner at y -70; every other size rests it at
            // 0. Both slides take 0.3 seconds with OutBack and overshoot 0.5.
            if (Screen.width == 1125 && Screen.height == 2436) // X系列手机（刘海屏）
            {
                yield return challengeCompletedTipRectTransform.DOAnchorPosY(-70, 0.3f).SetEase(Ease.OutBack, 0.5f).WaitForCompletion();
            }
            else
            {
                yield return challengeCompletedTipRectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBack, 0.5f).WaitForCompletion();
            }

            // Holds for 1 second, then starts the 0.5-second slide back to the starting height.
            // That tween is not awaited, so the coroutine ends while it plays.
            yield return new WaitForSeconds(1f);
            challengeCompletedTipRectTransform.DOAnchorPosY(challengeCompletedTipRectTransform.rect.height, 0.5f).SetEase(Ease.InBack, 0.5f);

        }
        
        
        
        

        private void ToggleScore(params object[] objs)
        {
            // Requires exactly one argument, which is cast to bool and applied to every score
            // text.
            if (objs == null || objs.Length != 1)
            {
                return;
            }

           

            for (int i = 0; i < 2; i++)
            {
                _txtScore[i].gameObject.SetActive((bool)objs[0]);
                _txtScoreEffect[i].gameObject.SetActive((bool)objs[0]);
            }

             _txtScoreBg.gameObject.SetActive((bool)objs[0]);




        }

        private void MagnetTriggered(params object[] objs)
        {
            _item.gameObject.SetActive(true);
            _countDown.gameObject.SetActive(true);

            // Blinks the icon between half and full alpha forever (-1 loops) until Update kills it
            // when time runs out; a new pickup kills the previous blink first.
            if (_itemSeq != null) _itemSeq.Kill();
            _itemSeq = DOTween.Sequence();
            _itemSeq.Append(_item.DOFade(0.5f, 0.3f));
            _itemSeq.Append(_item.DOFade(1f, 0.3f));
            _itemSeq.SetLoops(-1);

            // Both values are reset, so a pickup during an active effect restarts a full 8-second
            // countdown.
            _itemDuration = 8;
            _leftTime = 8;
            _itemTriggered = true;
        }

        private void Update()
        {
            if (_itemTriggered)
            {
                _leftTime -= UnityEngine.Time.deltaTime;

                // This equals _leftTime / _itemDuration. For example, after 2 seconds: 1 - (8 - 6)
                // / 8 = 0.75.
                this._countDown.fillAmount = 1.0f - (this._itemDuration - this._leftTime) / this._itemDuration;

                if (_leftTime <= 0)
                {
                    if (_itemSeq != null) _itemSeq.Kill();
                    _item.gameObject.SetActive(false);
                    _countDown.gameObject.SetActive(false);
                    _itemTriggered = false;
                }
            }
        }

        private void ScoreChanged(params object[] objs)
        {
            for (int i = 0; i < 2; i++)
            {
                this._txtScore[i].text = GameManager.score.ToString();
                this._txtScoreEffect[i].text = GameManager.score.ToString();

                // Only tweens on the transform are killed. The text's alpha is reset by a
                // zero-length fade to 1 and then faded to 0 over 0.4 seconds.
                _txtScoreEffect[i].transform.DOKill(false);
                _txtScoreEffect[i].DOFade(1, 0);

                // Each change restarts the pop from scale 0.8, which eases elastically to 0.9.
                _txtScoreEffect[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                _txtScoreEffect[i].transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.4f).SetEase(Ease.OutElastic);
                _txtScoreEffect[i].DOFade(0, 0.4f);
            }

            // The background text gets the score without any effect.
            _txtScoreBg.text = GameManager.score.ToString();
        }
    }
}
