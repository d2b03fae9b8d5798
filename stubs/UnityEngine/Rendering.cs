// Stand-in for the engine's UI canvas: the camera that a camera-space canvas renders with.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}
