// Stand-in for the Unity engine's UI and scene management: the members the game's scripts call, one scene.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
    }

    // There is one scene, which every root object is in.
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
        }
    }
}
