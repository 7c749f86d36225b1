/*
 * Declares a variadic message handler and a GameObject event callback signature.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace Scripts.Core.Message
{
    public class DelegateDef 
    {
        public delegate void Handler(params object[] objs);
        public delegate void VoidDelegate(GameObject go, BaseEventData eventData);
    }
}
