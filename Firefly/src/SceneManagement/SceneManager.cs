/*
 * Keeps an ordered list of scenes with at most one active scene, tracked by index, where -1 means
 * none. Adding the first scene makes it active and loads it; switching the index enables and shows
 * only the chosen scene, while Load and Unload act on scene content by ID. Draw renders only the
 * active scene, but Update passes time to every scene in the list. The manager's own Visible,
 * Enabled, DrawOrder and UpdateOrder raise change events on each assignment.
 */
using System;
using Microsoft.Xna.Framework;
using Firefly.Components.Cameras;
using Firefly.Entities.Terrain.GeoMipMap;
using Firefly.Collections;
using Firefly.Framework;
using System.Runtime.CompilerServices;
using IDrawable = Firefly.Framework.IDrawable;
using IUpdateable = Firefly.Framework.IUpdateable;

namespace Firefly.SceneManagement
{
    public class SceneManager : ObservableList<IScene>, ISceneManager
    {
        /// <summary>
        /// ActiveScene, ActiveCamera and UpdateCamera index the list with this value unchecked, so
        /// a scene must be active before they are used.
        /// </summary>
        int _activeSceneIndex;

        public SceneManager() : base()
        {
            _activeSceneIndex = -1;
        }
        public ICamera ActiveCamera
        {
            get
            {
                return ActiveScene.ActiveCamera;
            }
        }

        /// <summary>
        /// Only the active scene's camera is updated.
        /// </summary>
        public void UpdateCamera(GameTime gameTime)
        {
            ActiveScene.ActiveCamera.Update(gameTime);
        }
        public int ActiveSceneIndex
        {
            get
            {
                return _activeSceneIndex;
            }
            set
            {
                // With an empty list any value resets the index to -1 without throwing. Otherwise,
                // with three scenes, setting 1 disables and hides scenes 0 and 2 and enables and
                // shows scene 1, while setting 3 throws. The scene is not loaded here.
                if (Count > 0)
                {
                    if (value >= 0 && value < Count)
                    {
                        _activeSceneIndex = value;
                        foreach (IScene scene in this)
                        {
                            scene.Enabled = false;
                            scene.Visible = false;
                        }
                        ActiveScene.Enabled = true;
                        ActiveScene.Visible = true;
                    }
                    else { throw new ArgumentOutOfRangeException("ActiveSceneIndex", "The specified active scene index does not fall with in the range of valid scene indexes."); }
                }
                else { _activeSceneIndex = -1; }
                
            }
        }
        public IScene ActiveScene
        {
            get
            {
                return this[_activeSceneIndex];
            }
        }
        public void Add(string file)
        {
            Add(file, null);
        }
        public void Add(string file, EntityParser entityParser)
        {
            // A Scene is built from the file before the duplicate check, and is dropped when a
            // scene with the same ID is already listed.
            IScene scene = new Scene(this, file);
            scene.EntityParser = entityParser;
            if (!Contains(scene.ID))
            {
                scene.Enabled = false;
                scene.Visible = false;
                base.Add(scene);
                // The first scene becomes active through the field rather than the setter, so it
                // is loaded but stays disabled and hidden until ActiveSceneIndex is assigned.
                if (Count == 1)
                {
                    _activeSceneIndex = 0;
                    Load(ActiveScene.ID);
                }
            }
        }
        /// <summary>
        /// Every scene is unloaded before any scene with the given ID is loaded; the active index
        /// and the Enabled and Visible flags are not touched. An unknown ID just unloads all
        /// scenes.
        /// </summary>
        public void Load(string id)
        {
            foreach (IScene scene in this)
            {
                scene.Unload();
            }
            foreach (IScene scene in this)
            {
                if (scene.ID == id) { scene.Load(); }
            }
        }
        public void Unload()
        {
            // The active index is kept, so ActiveScene still returns the now disabled scene.
            foreach (IScene scene in this)
            {
                scene.Unload();
                scene.Enabled = false;
                scene.Visible = false;
            }
        }
        public void Unload(string id)
        {
            // The position is counted alongside the foreach so it can be compared with the active
            // index.
            int index = 0;
            foreach (IScene scene in this)
            {
                if (scene.ID == id)
                {
                    if (index == ActiveSceneIndex)
                    {
                        // Cleared on the field, since the setter refuses -1 while the list has
                        // scenes.
                        _activeSceneIndex = -1;
                    }
                    scene.Unload();
                    scene.Enabled = false;
                    scene.Visible = false;
                }
                index++;
            }
        }

        public bool Contains(string sceneId)
        {
            foreach (IScene scene in this)
            {
                if (scene.ID == sceneId) return true;
            }
            return false;
        }


        bool _visible = true;
        bool _enabled = true;


        #region Draw
        /// <summary>
        /// The attribute targets the event's generated add and remove methods, so subscribing and
        /// unsubscribing lock on the instance.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event GenericEvent<IDrawable, VisibleChangedEventArgs> VisibleChanged;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event GenericEvent<IDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event TimeEvent<IDrawable> DrawComplete;

        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                this._visible = value;
                // Raised on every assignment, even when the value is unchanged.
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, new VisibleChangedEventArgs(this._visible));
                }
            }
        }

        int _drawOrder;
        public virtual int DrawOrder
        {
            get { return _drawOrder; }
            set
            {
                // The event arguments carry the new order first and the old one second.
                int originalValue = _drawOrder;
                this._drawOrder = value;
                if (DrawOrderChanged != null)
                    DrawOrderChanged(this, new DrawOrderChangedEventArgs(this._drawOrder, originalValue));
            }
        }

        /// <summary>
        /// Draws only the active scene, if there is one; DrawComplete is raised even when nothing
        /// was drawn.
        /// </summary>
        public void Draw(GameTime gameTime) {
            if (Visible == true && _activeSceneIndex != -1)
            {
                ActiveScene.Draw(gameTime);
            }

            if (DrawComplete != null)
            {
                DrawComplete(this, gameTime);
            }
        }
        #endregion

        #region Update
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event GenericEvent<IUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event TimeEvent<IUpdateable> UpdateComplete;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event GenericEvent<IUpdateable, EnabledChangedEventArgs> EnabledChanged;

        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                this._enabled = value;
                if (EnabledChanged != null)
                {
                    EnabledChanged(this, new EnabledChangedEventArgs(this._enabled));
                }
            }
        }

        int _updateOrder = 0;
        public virtual int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                int originalValue = _updateOrder;
                this._updateOrder = value;
                if (UpdateOrderChanged != null)
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(this._updateOrder, originalValue));
            }
        }

        /// <summary>
        /// Every scene's Update is called, not just the active one's; unlike Draw, UpdateComplete
        /// is raised only when the manager is Enabled.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (Enabled == true)
            {
                foreach (IScene scene in this)
                {
                    scene.Update(gameTime);
                }

                if (UpdateComplete != null)
                {
                    UpdateComplete(this, gameTime);
                }
            }
        }

        #endregion
    }
}
