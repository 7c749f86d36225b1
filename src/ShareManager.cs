/*
 * Wraps a native share sheet and passes its results on to callers. Init must run before sharing so
 * that the sheet's static success and cancel callbacks point at this component. Those callbacks
 * forward the platform string to whatever delegates callers have assigned, and an event is dropped
 * when no delegate is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShareManager : MonoBehaviour
{
    private static ShareManager _instance = null;

    public delegate void OnShareSuccess(string platform);

    public OnShareSuccess _onShareSuccess;

    public delegate void OnShareCancel(string platform);

    public OnShareCancel _onShareCancel;

    public ShareManager()
    {

    }

    public static ShareManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("ShareManager").AddComponent<ShareManager>();
            return _instance;
        }
    }

    public void Init()
    {
        // Plain assignment replaces any handler set on NativeShareSheet before, so only this
        // component receives the results.
        NativeShareSheet.onShareSuccess = OnNativeShareSuccess;
        NativeShareSheet.onShareCancel = OnNativeShareCancel;
    }

    public void NativeShare(string text, Texture2D texture = null)
    {
        Debug.Log("NativeShare");
        NativeShareSheet.Share(text, texture);
    }
    void OnNativeShareSuccess(string result)
    {
        // Without a subscriber the result is ignored, and nothing is logged.
        if (_onShareSuccess != null)
        {
            Debug.Log("torlatia share success");
            _onShareSuccess(result);
        }
    }
    void OnNativeShareCancel(string result)
    {
        if (_onShareCancel != null)
        {
            Debug.Log("torlatia share fail");
            _onShareCancel(result);
        }
    }
}
