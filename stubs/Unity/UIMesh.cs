// Stand-in for Unity's UI: Mesh, as BaseMeshEffect.ModifyMesh(Mesh) needs it. TEMPORARY: the engine's Mesh replaces this file at merge.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private readonly List<Color32> _colors = new List<Color32>();

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = (Vector3[])value.Clone(); }
        }

        public int vertexCount
        {
            get { return _vertices.Length; }
        }

        public void SetColors(List<Color32> colors)
        {
            _colors.Clear();
            _colors.AddRange(colors);
        }
    }
}
