using UnityEngine;

namespace Scripts.Core.Resource
{
    /// <summary>
    /// A prefab loaded by ResLoad.
    /// </summary>
    public class ResHandle
    {
        private GameObject _prefab;

        public ResHandle(GameObject prefab)
        {
            _prefab = prefab;
        }

        /// <summary>
        /// A new instance of the prefab on every call.
        /// </summary>
        public GameObject GetGameObject()
        {
            return Object.Instantiate(_prefab);
        }
    }
}
