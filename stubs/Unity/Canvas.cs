// Stand-in for Unity's UI: Canvas (holds its scale factor, renders nothing).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}
