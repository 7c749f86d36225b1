/*
 * Decides from stored player-prefs values and login days whether to open the comment dialog,
 * through one shared instance; ShowCommentDialog runs the checks in NeedToShowCommentDialog, which
 * include the spacing rule in NeedShowCommentSecondTime.
 */
using Scripts.Utils;
using UnityEngine;

public class CommentManager : MonoBehaviour
{
    void Awake()
    {
        _instance = this;
    }

    private static CommentManager _instance = null;

    /// <summary>
    /// Returns the instance set in Awake, or creates a GameObject holding a new one if none exists
    /// yet.
    /// </summary>
    public static CommentManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("CommentManager").AddComponent<CommentManager>();
            }

            return _instance;
        }
    }

    public void GoToCommnet()
    {
    }

    public void NoTimeToComment()
    {
    }

    public void RefuseToComment()
    {
    }

    public bool NeedShowCommentSecondTime()
    {
        if (CommentShowTime() == 0)
        {
            return true;
        }

        // Allowed gap grows by three days per earlier showing: a count of 2 and 5 login days gives
        // 3 < 4, so true.
        if ((CommentShowTime() - 1) * 3 < TimeUtil.DaysToLogin() - 1)
        {
            return true;
        }

        return false;
    }


    public bool NeedToShowCommentDialog()
    {
        int highScore = PlayerPrefs.GetInt("HightScore", 0);
        int needToShowComment = PlayerPrefs.GetInt("NeedToShowComment", 1);
        // All four checks must pass; a stored NeedToShowComment of 0 blocks the dialog.
        if (TimeUtil.DaysToLogin() >= 1 && highScore > 400 && needToShowComment != 0 && NeedShowCommentSecondTime())
        {
            return true;
        }

        return false;
    }

    public void ShowCommentDialog()
    {
        if (NeedToShowCommentDialog())
        {
            WindowManager.Instance.ShowCommentDialog();
        }
    }

    public int CommentShowTime()
    {
        return PlayerPrefs.GetInt("CommentShowTime", 0);
    }
}
