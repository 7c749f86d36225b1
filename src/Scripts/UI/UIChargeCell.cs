/*
 * Shows one purchase entry. Start wires its button through EventTriggerListener, and a click only
 * opens a fixed message box rather than starting a purchase. The two setter methods copy the
 * product, good, coin, price and config values into the cell's private fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UIChargeCell : MonoBehaviour
    {
        public Text _coin;
        public Text _cost;
        public Button _btnIAP;

        private string _productId = string.Empty;
        private string _goodId = string.Empty;
        private string _good_config = string.Empty;

        private int _coinCount;
        private int _price;

        public Image _imgRemoveAd;
        public Image _imgCoin;

        // Use this for initialization
        void Start()
        {
            EventTriggerListener.Get(_btnIAP.gameObject).onClick += IAPBtnClicked;
        }

        public void IAPBtnClicked(GameObject obj)
        {
            // No purchase or network call happens here, so every click gives the same message.
            WindowManager.Instance.ShowMessageBox("充值功能暂未开放");
        }

        public void SetProductId(string productId, string goodId, int coin, int price)
        {
            _productId = productId;
            _goodId = goodId;
            _coinCount = coin;
            _price = price;
        }

        public void SetGoodConfig(string good_config)
        {
            this._good_config = good_config;
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
