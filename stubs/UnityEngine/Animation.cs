// Stand-in for Unity's AnimationClip: a referenced asset type only (nothing plays it).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
    }
}
