/*
 * Shows a themed dialog with a title and a detail text that closes itself on confirm or close.
 * Start wires the buttons, picks the dark or light close button and backdrop from the scene mode,
 * and after a short delay fits the title backdrop. SetTitleAndDetail fills the texts from outside.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UIConfirmBox : MonoBehaviour
    {
        /// <summary>
        /// The bt confirm.
        /// </summary>
        public Button _btnConfirm;
        public Button _btnDarkClose;
        public Button _btnLightClose;

        public Text _title;
        public Text _detail;

        public Image _dialogBg;

        public Outline _outline;

        public Image _imgTextBg;

        // Use this for initialization
        void Start()
        {

            EventTriggerListener.Get(_btnConfirm.gameObject).onClick += ConfirmBtnClicked;
            EventTriggerListener.Get(_btnDarkClose.gameObject).onClick += CloseBtnClicked;
            EventTriggerListener.Get(_btnLightClose.gameObject).onClick += CloseBtnClicked;

            // Both close buttons are wired above, but only the one matching the current mode is
            // left active; a mode other than DARK or LIGHT leaves their prefab visibility as it
            // is.
            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                _dialogBg.color = new Color(33.0f / 255, 62.0f / 255, 126.0f / 255);
                _btnDarkClose.gameObject.SetActive(true);
                _btnLightClose.gameObject.SetActive(false);
                _imgTextBg.gameObject.SetActive(false);
            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _dialogBg.color = new Color(255.0f / 255, 255.0f / 255, 255.0f / 255);
                _btnDarkClose.gameObject.SetActive(false);
                _btnLightClose.gameObject.SetActive(true);
                _imgTextBg.gameObject.SetActive(true);
            }

            // Because the fit runs 0.2 s after Start, the title that gets measured is one set
            // through SetTitleAndDetail right after the box is created.
            DelayToInvoke.GetInstance().DelayToCall(() =>
            {
                _imgTextBg.GetComponent<RectTransform>().sizeDelta = new Vector2(_title.preferredWidth, _imgTextBg.GetComponent<RectTransform>().sizeDelta.y);
                _outline.effectColor = _title.color;
            }, 0.2f);
        }

        // Update is called once per frame
        void Update()
        {


        }

        /// <summary>
        /// Confirm and close both just destroy the box, and neither reports a result to any caller.
        /// </summary>
        public void ConfirmBtnClicked(GameObject obj)
        {
            Destroy(gameObject);

        }

    
        public void CloseBtnClicked(GameObject obj)
        {

            Destroy(gameObject);

        }

        public void SetTitleAndDetail(string title, string detail)
        {
            _title.text = title;
            _detail.text = detail;
        }
    }
}
