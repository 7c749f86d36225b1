/*
 * Drives a rating prompt dialog. Start wires its three buttons, counts in PlayerPrefs how often
 * the dialog has opened, and themes itself from GameManager's scene mode. Each button passes the
 * choice to CommentManager, reports a matching status through Network and destroys the dialog, so
 * one choice closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UIComment : MonoBehaviour
    {
        public Button _btnComment;
        public Button _btnBusy;
        public Button _btnRefuse;

        public Image _dialogBg;

        public Image _imgTextBg;

        public Text _title;
        public Outline _outline;

        // Use this for initialization
        void Start()
        {

            EventTriggerListener.Get(_btnComment.gameObject).onClick += CommentBtnClicked;
            EventTriggerListener.Get(_btnBusy.gameObject).onClick += BusyBtnClicked;
            EventTriggerListener.Get(_btnRefuse.gameObject).onClick += RefuseBtnClicked;

            // The persisted counter is read, incremented and written back, so each instance's
            // Start adds exactly one; a stored 2 becomes 3.
            int commentShowTime = PlayerPrefs.GetInt("CommentShowTime", 0);
            PlayerPrefs.SetInt("CommentShowTime", commentShowTime + 1);

            if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
            {
                _dialogBg.color = new Color(33.0f / 255, 62.0f / 255, 126.0f / 255);
                _imgTextBg.gameObject.SetActive(false);
            }
            else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
            {
                _dialogBg.color = new Color(255.0f / 255, 255.0f / 255, 255.0f / 255);
                _imgTextBg.gameObject.SetActive(true);
            }

            // After 0.2 s the text backdrop is stretched to the title's preferred width, keeping
            // its height, and the outline takes the title's color, using whatever title text is
            // present by then.
            DelayToInvoke.GetInstance().DelayToCall(() =>
            {
                _imgTextBg.GetComponent<RectTransform>().sizeDelta = new Vector2(_title.preferredWidth, _imgTextBg.GetComponent<RectTransform>().sizeDelta.y);
                _outline.effectColor = _title.color;
            }, 0.2f);


        }

        public void CommentBtnClicked(GameObject obj)
        {
            CommentManager.Instance.GoToCommnet();
            // NeedToShowComment is cleared here and in RefuseBtnClicked but not in BusyBtnClicked,
            // so the busy choice is the only one that leaves the stored flag unchanged.
            PlayerPrefs.SetInt("NeedToShowComment", 0);
            Network.Instance.ReportComment(Network.CommentStatus.GotoComment);
            Destroy(gameObject);

           
        }

        public void BusyBtnClicked(GameObject obj)
        {
            CommentManager.Instance.NoTimeToComment();
            Network.Instance.ReportComment(Network.CommentStatus.NoThanks);

            Destroy(gameObject);
        }

        public void RefuseBtnClicked(GameObject obj)
        {
            CommentManager.Instance.RefuseToComment();
            Network.Instance.ReportComment(Network.CommentStatus.NoComment);
            PlayerPrefs.SetInt("NeedToShowComment", 0);
            Destroy(gameObject);
        }

        void OnDestroy()
        {
        }
    }
}
