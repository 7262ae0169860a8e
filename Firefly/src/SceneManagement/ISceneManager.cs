/*
 * Describes a drawable, updateable collection of scenes. Scenes are added or loaded by file, but
 * unloaded or looked up by their ID.
 */
using Firefly.Collections;
using Firefly.Components.Cameras;
using Firefly.Framework;

namespace Firefly.SceneManagement
{
    public interface ISceneManager : IDrawable, IUpdateableCollection<IScene>
    {
        ICamera ActiveCamera { get; }

        int ActiveSceneIndex { get; set; }
        IScene ActiveScene { get; }

        void Add(string sceneFile);
        void Load(string sceneFile);
        void Unload(string sceneId);

        bool Contains(string sceneId);
    }
}
