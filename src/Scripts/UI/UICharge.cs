/*
 * Panel whose close button, wired in Start through EventTriggerListener, destroys the whole panel
 * in the same frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UICharge : MonoBehaviour
    {
        public GameObject _content;
        public Button _btnClose;
        public Text _tips;

        void Start()
        {
            EventTriggerListener.Get(_btnClose.gameObject).onClick += CloseBtnClicked;
        }

        void Update()
        {
        }

        public void CloseBtnClicked(GameObject obj)
        {
            DestroyImmediate(gameObject);
        }
    }
}
