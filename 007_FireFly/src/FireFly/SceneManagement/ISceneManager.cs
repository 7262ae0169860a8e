using Firefly.Collections;
using Firefly.Components;
using Firefly.Components.Cameras;
using Firefly.Components.Terrain;
using Firefly.Tool;
using Microsoft.Xna.Framework;

namespace Firefly.SceneManagement
{
    /// <summary>
    /// Manages the concept of all scenes and keeps track of the current scene. <see cref="IScene"/>
    /// </summary>
    public interface ISceneManager : IDrawableFireflyComponent
    {
        /// <summary>
        /// Index of the scene currently in use; setting it changes ActiveScene.
        /// </summary>
        int ActiveSceneIndex { get; set; }
        IScene ActiveScene { get; }

        void Add(string sceneFile);
        /// <summary>
        /// Takes a scene file path, while UnloadScene and Contains take a scene id.
        /// </summary>
        void LoadScene(string sceneFile);
        void UnloadScene(string sceneId);
        bool Contains(string sceneId);
    }
}
