/*
 * Two-button dialog whose handlers are attached in Start through EventTriggerListener. Close
 * destroys the dialog in the same frame, and confirm quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UIAlert : MonoBehaviour
    {
        public Button _btnConfirm;
        public Button _btnClose;

        void Start()
        {
            EventTriggerListener.Get(_btnClose.gameObject).onClick += CloseBtnClicked;
            EventTriggerListener.Get(_btnConfirm.gameObject).onClick += ConfirmBtnClicked;
        }

        public void CloseBtnClicked(GameObject obj)
        {
            DestroyImmediate(gameObject);
        }

        public void ConfirmBtnClicked(GameObject obj)
        {
            Application.Quit();
        }

        void OnDestroy()
        {
        }
    }
}
