/*
 * Bobs three groups of building objects up and down forever with DOTween. It also shows or hides
 * all of them when a HIDE_ITEM message carries a bool. Each building gets its own endlessly
 * looping sequence of two 4-second local-Y moves. The groups differ only in their Y pair:
 * -200/-300, 0/100 and -100/-200. The listener is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using DG.Tweening;
using Scripts.Core.Message;

public class UIBuildingMoving : MonoBehaviour
{
    public GameObject[] buildings1;
    public GameObject[] buildings2;
    public GameObject[] buildings3;
    public float mSpeed = 0.06f;

    void Start()
    {
        for (int i = 0; i < buildings1.Length; i++)
        {
            // Each sequence moves to the first Y and then to the second, taking 8 s per cycle.
            // Restarting is DOTween's default loop type.
            Sequence building1Sequence = DOTween.Sequence();
            building1Sequence.Append(buildings1[i].transform.DOLocalMoveY(-200, 4f));
            building1Sequence.Append(buildings1[i].transform.DOLocalMoveY(-300, 4f));
            building1Sequence.SetLoops(-1);
        }

        for (int i = 0; i < buildings2.Length; i++)
        {
            Sequence building2Sequence = DOTween.Sequence();
            building2Sequence.Append(buildings2[i].transform.DOLocalMoveY(0, 4f));
            building2Sequence.Append(buildings2[i].transform.DOLocalMoveY(100, 4f));
            building2Sequence.SetLoops(-1);
        }

        for (int i = 0; i < buildings3.Length; i++)
        {
            Sequence building3Sequence = DOTween.Sequence();
            building3Sequence.Append(buildings3[i].transform.DOLocalMoveY(-100, 4f));
            building3Sequence.Append(buildings3[i].transform.DOLocalMoveY(-200, 4f));
            building3Sequence.SetLoops(-1);
        }

        MessageHandler.Instance.addListener<bool>(Messages.HIDE_ITEM, ToggleBuildings);
    }

    void OnDestroy()
    {
        MessageHandler.Instance.removeListener<bool>(Messages.HIDE_ITEM, ToggleBuildings);
    }

    void ToggleBuildings(params object[] objs)
    {
        // Requires exactly one argument; any other count, or null, is ignored. True shows every
        // building and false hides them.
        if (objs == null || objs.Length != 1)
            return;

        // The argument is unboxed directly, so a non-bool value throws InvalidCastException.
        bool showOrHide = (bool)objs[0];
        for (int i = 0; i < buildings1.Length; i++)
        {
            buildings1[i].gameObject.SetActive(showOrHide);
        }

        for (int i = 0; i < buildings2.Length; i++)
        {
            buildings2[i].gameObject.SetActive(showOrHide);
        }

        for (int i = 0; i < buildings3.Length; i++)
        {
            buildings3[i].gameObject.SetActive(showOrHide);
        }
    }
}
