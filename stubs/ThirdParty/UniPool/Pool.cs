// Stand-in for the UniPool pooling library: a factory MonoBehaviour that clones its model and reuses released instances.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniPool
{
    public class PoolInstance : MonoBehaviour
    {
        internal Stack<PoolInstance> _freeList;
        internal bool _released;

        public event Action onDestroyPoolInstance;

        public bool PoolInstanceIsDestroyed
        {
            get { return _released; }
        }

        // Deactivates the instance and hands it back to its pool; a second release is ignored.
        public void DestroyPoolInstance()
        {
            if (_released) return;
            _released = true;
            onDestroyPoolInstance?.Invoke();
            gameObject.SetActive(false);
            _freeList?.Push(this);
        }
    }

    public class Pool<T> : MonoBehaviour where T : PoolInstance
    {
        // The prefab every instance is cloned from.
        public T model;

        private readonly Stack<PoolInstance> _free = new Stack<PoolInstance>();

        protected virtual void Awake()
        {
        }

        // Reuses a released instance (skipping any whose object was destroyed) or clones the model; returns it active.
        public T CreatePoolInstance()
        {
            T instance = null;
            while (instance == null && _free.Count > 0)
            {
                instance = (T)_free.Pop();
            }
            if (instance == null)
            {
                instance = Instantiate(model);
                instance._freeList = _free;
            }
            instance._released = false;
            instance.gameObject.SetActive(true);
            return instance;
        }
    }
}
