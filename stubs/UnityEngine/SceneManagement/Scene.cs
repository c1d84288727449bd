// Stand-in for UnityEngine.SceneManagement.Scene: the name of a loaded scene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }
}
