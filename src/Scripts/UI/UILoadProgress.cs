/*
 * Shows a loading ring that spins clockwise at _speed * 50 degrees per second (300 with the
 * default 6) and destroys itself after 10 seconds. A message set through SetMessage before the
 * timeout is shown in a message box once the indicator is removed; an empty message shows nothing.
 */
using System.Collections;
using UnityEngine;

namespace Scripts.UI
{
    public class UILoadProgress : MonoBehaviour
    {
        public UnityEngine.UI.Image _loadingRing;
        public float _time;
        public float _speed = 6;
        private string _msg = string.Empty;

        // Use this for initialization
        void Start()
        {
            Debug.LogWarning("unity_purchase_show_loading");
            StartCoroutine("TimeOutCallback");
        }
    
        // Update is called once per frame
        void Update()
        {
            _loadingRing.transform.Rotate(new Vector3(0, 0, -Time.deltaTime * _speed * 50));
        }

        public void SetMessage(string msg)
        {
            _msg = msg;
        }

        IEnumerator TimeOutCallback()
        {
            Debug.LogWarning("unity_purchase_timeoutin");
            yield return new WaitForSeconds(10f);
            Debug.LogWarning("unity_purchase_timeoutout");
            // The object is removed immediately, before the message box is opened.
            Object.DestroyImmediate(this.gameObject);
            if (_msg != string.Empty)
            {
                WindowManager.Instance.ShowMessageBox(_msg);
            }
        }
    }
}
