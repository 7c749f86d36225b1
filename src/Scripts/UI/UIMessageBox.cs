/*
 * Message dialog: SetMessage sets the text, and Start routes both close buttons to one handler.
 * Start also themes the background and picks which close button is visible from the scene mode.
 * Closing destroys the dialog immediately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UIMessageBox : MonoBehaviour
    {
        public Text _message;
        public Image _dialogBg;
        public Button _btnDarkClose;
        public Button _btnLightClose;

        // Use this for initialization
        void Start()
        {
            EventTriggerListener.Get(this._btnDarkClose.gameObject).onClick += this.CloseBtnClicked;
            EventTriggerListener.Get(this._btnLightClose.gameObject).onClick += this.CloseBtnClicked;

            // In a mode that is neither DARK nor LIGHT, the colour and both buttons keep their
            // prefab state.
            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                this._dialogBg.color = new Color(33f / 255, 62f / 255, 126f / 255);
                _btnDarkClose.gameObject.SetActive(true);
                _btnLightClose.gameObject.SetActive(false);
            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _dialogBg.color = new Color(1, 1, 1);
                _btnDarkClose.gameObject.SetActive(false);
                _btnLightClose.gameObject.SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
        }

        public void SetMessage(string message)
        {
            this._message.text = message;
        }

        public void CloseBtnClicked(GameObject obj)
        {
            // The dialog is removed right inside the click callback rather than at the end of the
            // frame.
            Object.DestroyImmediate(this.gameObject);
        }
    }
}
