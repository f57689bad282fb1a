// Stand-in for the Unity engine (UnityEngine): textures; they hold a size and no pixels.

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        public bool Create() { return true; }
        public void Release() { }
    }

    public class MovieTexture : Texture
    {
    }
}
