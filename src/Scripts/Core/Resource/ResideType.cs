/*
 * Names when a loaded resource gets recycled; None is zero, the default.
 */
namespace Scripts.Core.Resource
{
    public enum ResideType
    {
        None = 0,
        Ref,    // 引用计数为0时回收
        InTime, // 指定时间回收
        InScene,  // 指定所属的场景被卸载时回收
        InGame,   // 指定的所属场景，且场景被卸载或重新加载
    }
}
