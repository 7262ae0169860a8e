namespace Firefly.SceneManagement
{
    using System;
    using Firefly.Collections;
    using Firefly.Components;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Implements <see cref="ISceneManager"/> to provide scene management.
    /// </summary>
    public class SceneManager : FireflyObservableList<IScene>, ISceneManager
    {
        #region Fields

        /// <summary>
        /// -1 means no scene is active, and ActiveScene must not be read while the field holds it.
        /// </summary>
        private int _activeSceneIndex;
        Game _game;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneManager" /> class.
        /// </summary>
        /// <param name="game">The game.</param>
        public SceneManager(Game game)
        {
            Game = game;
            // The manager starts with no active scene. The first Add makes index 0 active.
            _activeSceneIndex = -1;
            // These are set before any handler can subscribe, so no EnabledChanged or
            // VisibleChanged event is raised here.
            this.Enabled = true;
            this.Visible = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the index of the active scene.
        /// </summary>
        /// <value>The index of the active scene.</value>
        public int ActiveSceneIndex
        {
            get { return _activeSceneIndex; }
            set
            {
                // With an empty list, any value resets the index to -1 instead of throwing.
                if (this.Count > 0)
                {
                    if (value >= 0 && value < this.Count)
                    {
                        _activeSceneIndex = value;

                        // Every scene is disabled and hidden first, the chosen one included, so
                        // the two lines after this loop must stay after it. Setting the index
                        // neither loads nor unloads a scene; LoadScene does that.
                        foreach (var scene in this)
                        {
                            scene.Enabled = false;
                            scene.Visible = false;
                        }

                        this.ActiveScene.Enabled = true;
                        this.ActiveScene.Visible = true;
                    }
                    else
                        throw new ArgumentOutOfRangeException(
                            "ActiveSceneIndex",
                            "The specified active scene index does not fall with in the range of valid scene indexes.");
                }
                else
                    _activeSceneIndex = -1;
            }
        }

        /// <summary>
        /// Gets the active scene.
        /// </summary>
        /// <value>The active scene.</value>
        public IScene ActiveScene { get { return this[_activeSceneIndex]; } }

        #endregion

        #region Public Members

        /// <summary>
        /// Adds the specified scene to the <see cref="SceneManager" />.
        /// </summary>
        /// <param name="sceneFile">The file name of the scene to load</param>
        public void Add(string sceneFile)
        {
            // The scene is built before the name check. A duplicate name still constructs a Scene,
            // which is then dropped without being added.
            var newScene = new Scene(Game, this, sceneFile);

            if (!this.Contains(newScene.Name))
            {
                // New scenes start disabled and hidden, and only the ActiveSceneIndex setter turns
                // one on.
                newScene.Enabled = false;
                newScene.Visible = false;
                base.Add(newScene);

                if (this.Count == 1)
                {
                    // The field is set here rather than ActiveSceneIndex. The first scene is
                    // therefore loaded but stays disabled and hidden until the index is set
                    // through the property.
                    _activeSceneIndex = 0;
                    this.LoadScene(ActiveScene.Name);
                }
            }
        }

        /// <summary>
        /// Loads the specified scene.
        /// </summary>
        /// <param name="id">The id of the scene to load</param>
        public void LoadScene(string id)
        {
            // first unload all the scenes
            foreach (var scene in this)
            {
                // Every scene is unloaded before the lookup, so a call with an unknown id leaves
                // no scene loaded.
                scene.Unload();
            }

            // load the specified scene
            foreach (var scene in this)
            {
                // Add keeps names unique, so this loads at most one scene. The active index is not
                // changed.
                if (scene.Name == id)
                    scene.Load();
            }
        }

        /// <summary>
        /// Unloads the specified scene.
        /// </summary>
        /// <param name="id">The id of the scene to unload.</param>
        public void UnloadScene(string id)
        {
            // unload the scene if its the active scene
            int indexCounter = 0;

            // foreach gives no position, so indexCounter tracks it for the comparison with the
            // active index.
            foreach (var scene in this)
            {
                if (scene.Name == id)
                {
                    if (indexCounter == this.ActiveSceneIndex)
                    {
                        // With the index at -1, Draw skips drawing until an index is set again.
                        _activeSceneIndex = -1;
                    }

                    scene.Unload();
                    scene.Enabled = false;
                    scene.Visible = false;
                }

                indexCounter++;
            }
        }

        /// <summary>
        /// Checks if this scene manager contains the speficied scene.
        /// </summary>
        /// <param name="sceneId">The id of the scene to check for</param>
        /// <returns></returns>
        public bool Contains(string sceneId)
        {
            foreach (var scene in this)
            {
                // String == compares ordinally and is case sensitive, so "Level" and "level" count
                // as different scenes.
                if (scene.Name == sceneId)
                {
                    return true;
                }
            }

            return false;
        }

        #region IGraphicsResourceManager Members

        /// <summary>
        /// Returns a reference to the graphics device.
        /// </summary>
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        /// <summary>
        /// The load content method is intended to be overridden in sub classes. The developer will load any
        /// game specific resources, such as content in this method.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// The unload content method is intended to be overridden in sub classes. The developer will unload
        /// game specific resources, such as content in this method.
        /// </summary>
        public virtual void UnloadContent()
        {
        }

        #endregion

        #endregion

        #region IFireflyUpdatable Members

        /// <summary>
        /// Gets or sets the main game object reference.
        /// </summary>
        public Game Game
        {
            get { return _game; }
            set
            {
                // A null game throws here, so the constructor fails before any other field is set.
                if (value == null)
                    throw new ArgumentNullException(
                        "value",
                        "The reference to the main Game object cannot be null.");

                _game = value;
            }
        }

        /// <summary>
        /// The initialize method is intended to be overridden in sub classes. The develope can put any 
        /// start up in this method.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// The update order changed event is raised after the value of the update order
        /// property is changed on this updatable component.
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged;

        /// <summary>
        /// The update complete event is raised after the completion of the update method
        /// on this updatable component.
        /// </summary>
        public event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete;

        /// <summary>
        /// The enabled changed event is raised after the value of the enabled property
        /// is changed on this updatable component.
        /// </summary>
        public event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged;

        private bool _enabled;

        /// <summary>
        /// Gets or sets the enabled status for this updatable component.
        /// </summary>
        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                // The event is raised on every set, even when the value does not change. The same
                // holds for UpdateOrder, Visible and DrawOrder.
                _enabled = value;

                // notify observers that the enabled status has changed
                if (EnabledChanged != null)
                    EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
            }
        }

        private int _updateOrder;

        /// <summary>
        /// Gets or sets the update order for this updatable component.
        /// </summary>
        public virtual int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                _updateOrder = value;

                //notify observers that the update order has changed
                if (UpdateOrderChanged != null)
                    UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder));
            }
        }

        /// <summary>
        /// The update method is called after the variables are updated 
        /// (ie TargetElapsedTime, TotalGameTime, etc) but before the draw method is called.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        public virtual void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // Every scene in the list is updated, active or not. UpdateComplete is raised only
                // while this manager is enabled.
                foreach (var scene in this)
                {
                    scene.Update(gameTime);
                }

                if (UpdateComplete != null)
                    UpdateComplete(this, gameTime);
            }
        }

        /// <summary>
        /// Determines whether this instance is disposed.
        /// </summary>
        /// <returns>A <see cref="System.Boolean"/> indiciating disposal status.</returns>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Release all resources used by this <see cref="SceneManager"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="Firefly.SceneManagement.SceneManager"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // Only the flag changes on either path.
            IsDisposed = true;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="SceneManager"/> class.
        /// </summary>
        ~SceneManager()
        {
            Dispose(false);
        }

        #endregion

        #region IFireflyDrawable Members

        /// <summary>
        /// The visible changed event is raised after the value of the visible property
        /// is changed on this drawable component.
        /// </summary>
        public event FireflyEvent<IFireflyDrawable, VisibleChangedEventArgs> VisibleChanged;

        /// <summary>
        /// The draw order changed event is raised after the value of the draw order property
        /// is changed on this drawable component.
        /// </summary>
        public event FireflyEvent<IFireflyDrawable, DrawOrderChangedEventArgs> DrawOrderChanged;

        /// <summary>
        /// The draw complete event is raised after the completion of the draw method
        /// on this updatable component.
        /// </summary>
        public event FireflyEventWithTime<IFireflyDrawable> DrawComplete;

        private bool _visible = true;

        /// <summary>
        /// Gets or set the visible status of this scene manager.
        /// </summary>
        public virtual bool Visible
        {
            get { return _visible; }
            set 
            {
                _visible = value;

                // notify observers that the visible status has changed
                if (VisibleChanged != null)
                    VisibleChanged(this, new VisibleChangedEventArgs(_visible));
            }
        }

        private int _drawOrder;

        /// <summary>
        /// Gets or sets the draw order for this drawable component.
        /// </summary>
        public virtual int DrawOrder
        {
            get { return _drawOrder; }
            set 
            {
                _drawOrder = value;

                // notify observers that the draw order has changed
                if (DrawOrderChanged != null)
                    DrawOrderChanged(this, new DrawOrderChangedEventArgs(_drawOrder));
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">The current game time.</param>
        public void Draw(GameTime gameTime)
        {
            // The index check keeps ActiveScene from indexing the list with -1.
            if (Visible && _activeSceneIndex >= 0)
            {
                ActiveScene.Draw(gameTime);
            }

            // Unlike UpdateComplete, this event is raised on every call, even when the manager is
            // hidden or no scene is active.
            if (DrawComplete != null)
                DrawComplete(this, gameTime);
        }

        #endregion
    }
}
