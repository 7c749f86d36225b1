/*
 * On start, shrinks the object to 80% scale and tweens it back to full size over _apearTime
 * seconds with an elastic ease shaped by _amplitude and _period; Update does nothing.
 */
using DG.Tweening;
using UnityEngine;

namespace Scripts.UI
{
    public class DialogShowEffect : MonoBehaviour
    {
        public float _apearTime = 0.3f;
        public float _amplitude = 1.0f;
        public float _period = 0.2f;

        // Use this for initialization
        void Start()
        {
            transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            transform.DOScale(1, _apearTime).SetEase(Ease.OutElastic, _amplitude, _period);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
