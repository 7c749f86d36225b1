/*
 * Skin purchase dialog themed by the game's scene mode. DARK mode uses a dark-blue background and
 * the dark close button, and hides the title backing image. LIGHT mode uses a white background and
 * the light close button, and shows the backing image. The dialog shows the current lottery cost.
 * The lottery button passes the purchase to WindowManager.RequestBuySkin, and either close button
 * destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
	public class UIBuySkin : MonoBehaviour
    {
        public Button _btnLottery;
        public Button _btnDarkClose;
        public Button _btnLightClose;
        public Image _imgTextBg;
        public Image _dialogBg;
        public Text _title;
        public Text _detail;
        public Outline _outline;
        public Text _txtSkinCost;

        void Start()
        {
            EventTriggerListener.Get(_btnLottery.gameObject).onClick += LotteryBtnClicked;
            EventTriggerListener.Get(_btnDarkClose.gameObject).onClick += CloseBtnClicked;
            EventTriggerListener.Get(_btnLightClose.gameObject).onClick += CloseBtnClicked;

            // Both close buttons share one handler. A scene mode other than DARK or LIGHT leaves
            // the prefab's authored colors and visibility untouched.
            if(GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                _dialogBg.color = new Color(0.12941177f, 0.24313726f, 0.49411765f);
                _btnDarkClose.gameObject.SetActive(true);
                _btnLightClose.gameObject.SetActive(false);
                _imgTextBg.gameObject.SetActive(false);
            }
            else if(GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _dialogBg.color = new Color(1f, 1f, 1f, 1f);
                _btnDarkClose.gameObject.SetActive(false);
                _btnLightClose.gameObject.SetActive(true);
                _imgTextBg.gameObject.SetActive(true);
            }

            _txtSkinCost.text = GameManager.GetInstance().GetCurrentLotteryCost().ToString();

            // After a 0.2 s delay, widens the backing image to the title text's preferred width,
            // keeping its height, and sets the outline color to the title's color. These values
            // are read from the title as it is at that moment.
            DelayToInvoke.GetInstance().DelayToCall(() =>
            {
                _imgTextBg.GetComponent<RectTransform>().sizeDelta = new Vector2(_title.preferredWidth, _imgTextBg.GetComponent<RectTransform>().sizeDelta.y);
                _outline.effectColor = _title.color;
            }, 0.2f);
        }

        void Update()
        {
        }

        public void LotteryBtnClicked(GameObject obj)
        {
            WindowManager.Instance.RequestBuySkin();
        }

        public void CloseBtnClicked(GameObject obj)
        {
            Destroy(gameObject);
        }
    }
}
