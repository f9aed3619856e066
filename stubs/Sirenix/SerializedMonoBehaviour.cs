// Stand-in for the Odin inspector asset's SerializedMonoBehaviour (Sirenix.OdinInspector): a
// MonoBehaviour whose fields Odin serializes; here the scene loader sets them like any other.
namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
