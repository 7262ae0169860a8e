/*
 * Base for scene entities that own a component list, pass update and draw calls to it, and carry
 * position, rotation and scale. Initialize copies the scene's active camera, so it must run before
 * Camera is used. The XML load/save and content hooks do nothing here, and disposal only sets
 * Disposed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Firefly.Components;
using Firefly.Framework;
using Firefly.SceneManagement;
using System.Xml.Linq;
using Firefly.Components.Cameras;
using System;

namespace Firefly.Entities
{
    public abstract class EntityBase : IEntity
    {
        /// <summary>
        /// Rotation and Scale stay at their zero defaults, so the bounding box is a single point
        /// until Scale is set.
        /// </summary>
        public EntityBase()
        {
            Components = new List<IComponent>();
            Enabled = true;
            Visible = true;
        }

        #region IEntity Member

        public IEntity ParentEntity { get; set; }
        public IScene ParentScene { get; set; }

        public List<IComponent> Components { get; protected set; }
        
        public virtual void Initialize(IEntity parentEntity, IScene parentScene) {
            ParentEntity = parentEntity;
            ParentScene = parentScene;
            // parentScene must be non-null; the camera is read only once, so later changes to the
            // scene's active camera are not picked up.
            Camera = ParentScene.ActiveCamera;
        }
        public virtual void RegisterComponent(IComponent component) {
            // Duplicates are not checked, so registering a component twice makes it update and
            // draw twice.
            component.Parent = this;
            Components.Add(component);
        }
        public virtual void UnRegisterComponent(IComponent component) {
            Components.Remove(component);
            // Removal also disposes the component, so the entity owns whatever is registered with
            // it.
            component.Dispose();
        }

        #region IUpdateable Member

        public bool Enabled { get; set; }
        public int UpdateOrder { get; set; }
        public virtual void Update(GameTime gameTime) {
            if (Enabled) {
                // Registering or unregistering from inside this loop throws
                // InvalidOperationException, because the list would change during foreach.
                foreach (IComponent item in Components) {
                    item.Update(gameTime);
                }
            }
        }

        #endregion

        #region IDrawable Member

        public bool Visible { get; set; }
        public int DrawOrder { get; set; }
        public virtual void Draw(GameTime gameTime) {
            if (Visible) {
                foreach (IComponent item in Components) {
                    // Qualified to pick Firefly's IDrawable over XNA's, since both namespaces are
                    // imported; other components are only updated.
                    if (item is Firefly.Framework.IDrawable) {
                        (item as Firefly.Framework.IDrawable).Draw(gameTime);
                    }
                }
            }
        }

        #endregion

        #region IHasContent Member

        public virtual void LoadContent() { }
        public virtual void UnloadContent() { }
        #endregion

        #region ISpatial3D Member

        public Vector3 Position { get; set; }
        public Vector3 EulerRotation { get { return Rotation.ToVector3(); } set { Rotation = value.ToRotation(); } }
        public Matrix Rotation { get; set; }
        public Vector3 Scale { get; set; }
        /// <summary>
        /// Scale is the full box size centred on Position, and rotation is ignored: Position
        /// (0,0,0) with Scale (2,4,6) gives min (-1,-2,-3) and max (1,2,3).
        /// </summary>
        public BoundingBox BoundingBox { get { return new BoundingBox(Position - Scale / 2, Position + Scale / 2); } }
        public void SetPosition(float x, float y, float z) {
            Position = new Vector3(x, y, z);
        }

        #endregion

        #region Camera Member

        public ICamera Camera { get; set; }

        #endregion

        #region ISerializable Member

        public virtual void Load(XElement element) {
            
        }
        public virtual XElement Save() {
            return null;
        }

        #endregion

        #endregion

        #region IDisposable Members
        public bool Disposed { get; protected set; }
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) {
            Disposed = true;
        }
        /// <summary>
        /// Reached only when Dispose() was never called, since it suppresses finalization.
        /// </summary>
        ~EntityBase() {

            Dispose(false);
        }
        #endregion
    }
}
