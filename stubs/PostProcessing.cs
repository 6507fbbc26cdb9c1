// Stands in for the Post Processing Stack v1 (UnityEngine.PostProcessing) parts the scripts use.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject { }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public static class GraphicsUtils
    {
        // Destroy while frames run, DestroyImmediate outside them (as the editor outside play).
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (Engine.inFrame) Object.Destroy(obj);
            else Object.DestroyImmediate(obj);
        }
    }
}
