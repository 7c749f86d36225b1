using UnityEngine;

namespace Scripts.Core.Resource
{
    /// <summary>
    /// Loads prefabs from Resources. The residence type and its time say when the asset may be
    /// released; nothing here releases it.
    /// </summary>
    public static class ResLoad
    {
        public static ResHandle Get(string path, ResideType reside = ResideType.None, int time = 0)
        {
            return new ResHandle(Resources.Load(path) as GameObject);
        }
    }
}
