/*
 * Popup for one skin: SetSkinInfo picks the title sprite from the skin's type id, the close button
 * destroys the popup, and the lottery button opens the lottery dialog in the current scene before
 * destroying the popup.
 */
using Scripts.Core.Resource;
using Scripts.Core.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UISkinInfo : MonoBehaviour
    {
        public Image _ball;
        public Text _tips;
        public Text _unLockTips;
        public Button _btnClose;
        public Image _title;
        public Button _btnUnlock;
        public Button _lottery;
        void Start()
        {
            EventTriggerListener.Get(_btnClose.gameObject).onClick += CloseBtnClicked;
            EventTriggerListener.Get(_lottery.gameObject).onClick += LotteryBtnClicked;

        }

        void Update()
        {

        }

        public void LotteryBtnClicked(GameObject obj)
        {
            // The lottery prefab is registered with the current scene as a dialog, and only then
            // does this popup remove itself.
            GameObject lotteryUI = ResLoad.Get("prefab/UI/UITomas", ResideType.None, 0).GetGameObject();
            ScenesManager.Instance.CurrentScene().AddDialog(lotteryUI, "tomas");
            DestroyImmediate(gameObject);
        }
        public void CloseBtnClicked(GameObject obj)
        {
            DestroyImmediate(gameObject);
        }
        public void SetSkinInfo(Skin skin)
        {
            // For example, typeid 2 loads "Prefab/Items/skin_info_2".
            _title.GetComponent<Image>().SetImage(string.Format("Prefab/Items/skin_info_{0}", skin.typeid));
        }
    }
}
