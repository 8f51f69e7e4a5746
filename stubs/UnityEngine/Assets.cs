// Stands in for Unity's asset types (UnityEngine.Sprite, Texture, Texture2D, Material,
// RuntimeAnimatorController): blank placeholders that carry a name.
namespace UnityEngine
{
    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        /// <summary>Uploads pixel changes to the graphics card; there is none here.</summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object { }

    public class Material : Object { }

    public class RuntimeAnimatorController : Object { }
}
