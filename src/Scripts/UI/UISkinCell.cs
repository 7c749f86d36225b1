/*
 * Shows one skin type as a titled group. SetSkinInfos, called right after the cell is created,
 * records the type and count, creates one UISkinNode per skin and picks each node's border sprite
 * by ownership. GetCellHeight turns the count into the vertical space the parent list reserves, a
 * SKIN_CHANGED listener keeps the owned-of-total label current, and Start applies the scene mode
 * colours.
 */
using System.Collections.Generic;
using Scripts.Core.Message;
using Scripts.Core.Resource;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UISkinCell : MonoBehaviour
    {
        /// <summary>
        /// Number of nodes per row, used by GetCellHeight to count rows.
        /// </summary>
        private int SKIN_NODE_IN_ROW = 4;
        public GameObject _content;
        public Text _title;
        int _skinCount = 0;
        public Text _txtSkinCount;
        int _typeID;
        public Image _titleBg;
        void Start()
        {
            MessageHandler.Instance.addListener<int>(Messages.SKIN_CHANGED, SkinChanged);
            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                _titleBg.GetComponent<Image>().color = new Color(0.25882354f, 0.3882353f, 0.8039216f, 1f);
                _title.color = new Color(1f, 1f, 1f, 1f);
                _txtSkinCount.color = new Color(0.57254905f, 0.6666667f, 0.9647059f, 1f);
            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _titleBg.GetComponent<Image>().color = new Color(0.7882353f, 0.9529412f, 0.92156863f, 1f);
                _title.color = new Color(0.11372549f, 0.41960785f, 0.34901962f, 1f);
                _txtSkinCount.color = new Color(0.2901961f, 0.6392157f,0.5647059f, 1f);
            }
        }

        void Update()
        {

        }
        void OnDestroy()
        {
            MessageHandler.Instance.removeListener<int>(Messages.SKIN_CHANGED, SkinChanged);
        }
        private void SkinChanged(params System.Object[] objs)
        {
            RefreshUI();
        }
        private void RefreshUI()
        {
            // Shows what GetActiveSkinByType returns for this type over the total, e.g. 2 of 5
            // gives "2/5".
            _txtSkinCount.text = SkinManager.Instance.GetActiveSkinByType(_typeID) + "/" + _skinCount;
        }
        public void SetSkinInfos(List<Skin> skins)
        {
            // An empty list leaves _typeID and _skinCount at their defaults, so the label is never
            // set and GetCellHeight returns 0.
            if (skins.Count == 0)
            {
                return;
            }
            // The type id comes from the first skin, since the caller passes the skins of one
            // type.
            _typeID = skins[0].typeid;
            _skinCount = skins.Count;
            RefreshUI();
            _skinCount = skins.Count;
            for (int i = 0; i < skins.Count; i++)
            {
                UISkinNode node = Instantiate(Resources.Load("Prefab/UI/UISkinNode", typeof(UISkinNode))) as UISkinNode;
                node.transform.SetParent(_content.transform, false);
                node._ballNode.gameObject.SetActive(true);

                node._ball.SetNativeSize();

                if (SkinManager.Instance.HasThisSkin(skins[i].id))
                {
                    node._skinBoarder.GetComponent<Image>().SetImage("Prefab/Items/skin_boarder");
                }
                else
                {
                    node._skinBoarder.GetComponent<Image>().SetImage("Prefab/Items/skin_board_disable");
                }
                node._skinId = skins[i].id;

            }

        }
        public int GetCellHeight()
        {
            if (_skinCount <= 0)
            {
                return 0;
            }
            // A 160 header, plus 237 per row of four rounded up, plus 20 per full multiple of
            // four: 5 skins give 160 + 2×237 + 1×20 = 654, and 4 skins give 160 + 237 + 20 = 417.
            return 160 +
                    ((_skinCount - 1) / SKIN_NODE_IN_ROW + 1) * 237 + (_skinCount / SKIN_NODE_IN_ROW) * 20;
        }
    }
}
