/*
 * On Start, swaps the label's text for the localized string found by using that same text as the
 * key.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI
{
    public class UIText : MonoBehaviour
    {

        public Text key;


        private void Start()
        {
            key.text = LocalizationManager.Instance.LocalizationString(key.text);
        }

        private void OnDestroy()
        {
        }

    }
}
