/*
 * Base for scene components that update each frame and carry a 3D position, rotation, scale and
 * view matrices. The Enabled and UpdateOrder setters raise change events to any subscribers.
 * Update raises UpdateComplete only while enabled, so subclasses that override it should call the
 * base to keep that event firing. Projection, View and World have protected setters for subclasses
 * to fill.
 */
namespace Firefly.Components
{
    #region Using Statements
    using Microsoft.Xna.Framework;
    using Firefly.Framework;
    using Firefly.SceneManagement;
    #endregion

    public abstract class Updateable3DBase : IComponent, ICanUpdate, ISpatial3D, IHasViews
    {
        #region Properties
        public IScene Parent { get; set; }
        #endregion
        #region Methods
        public virtual void Initialize()
        {

        }
        #endregion
        #region ICanUpdate Implementation
        #region Private Fields

        private bool _enabled = true;

        #endregion

        #region Public Events

        public event GenericEvent<ICanUpdate, UpdateOrderChangedEventArgs> UpdateOrderChanged;

        public event TimeEvent<ICanUpdate> UpdateComplete;

        public event GenericEvent<ICanUpdate, EnabledChangedEventArgs> EnabledChanged;

        #endregion

        #region Public Properties

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                // Fires on every assignment, even when the new value equals the old one.
                if (this.EnabledChanged != null)
                    this.EnabledChanged(this, new EnabledChangedEventArgs(_enabled));
            }
        }

        private int _updateOrder;

        public int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                // The old value is kept before it is overwritten so the event args can carry both
                // the new and the previous order.
                int previousOrder = _updateOrder;
                _updateOrder = value;
                if (this.UpdateOrderChanged != null)
                    this.UpdateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder, previousOrder));
            }
        }

        #endregion

        public virtual void Update(GameTime gameTime)
        {
            if (this.Enabled && this.UpdateComplete != null)
                this.UpdateComplete(this, gameTime);
        }

        #endregion


        #region Spatial3D Implementation

        public Vector3 Position { get; set; }

        /// <summary>
        /// Holds no state of its own: each read converts from Rotation and each write replaces
        /// Rotation.
        /// </summary>
        public Vector3 EulerRotation
        {
            get
            { return Rotation.ToVector3(); }
            set
            { Rotation = ExtensionMethods.ToRotation(value); }
        }
        public Matrix Rotation { get; set; }

        public Vector3 Scale { get; set; }

        /// <summary>
        /// The box is centred on Position and Scale is its full size: Position (0,0,0) with Scale
        /// (2,4,6) gives min (-1,-2,-3) and max (1,2,3). Until Scale is set, it defaults to zero
        /// and the box is a single point.
        /// </summary>
        public BoundingBox BoundingBox { get { return new BoundingBox(Position - Scale / 2f, Position + Scale / 2f); } }

        public void SetPosition(float x, float y, float z)
        {
            Position = new Vector3(x, y, z);
        }

        #endregion

        #region IHasViews Implementation

        public virtual Matrix Projection
        {
            get;
            protected set;
        }

        public virtual Matrix View
        {
            get;
            protected set;
        }

        public virtual Matrix World
        {
            get;
            protected set;
        }

        #endregion


    }
}
