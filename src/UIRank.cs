/*
 * Rank panel whose only behaviour is a back button that destroys the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIRank : MonoBehaviour
{
    public Button _btnBackToMainMenu;

    // Use this for initialization
    void Start()
    {
        EventTriggerListener.Get(this._btnBackToMainMenu.gameObject).onClick += this.BtnBackToMainMenuClicked;
    }

    public void BtnBackToMainMenuClicked(GameObject obj)
    {
        Destroy(this.gameObject);
    }
}
