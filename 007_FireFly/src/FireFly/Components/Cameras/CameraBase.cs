/*
 * Provides a free-moving 3D camera. ProcessInput routes keyboard maps to translations of Position
 * along the camera's rotated axes, and mouse maps to changes of yaw, pitch and roll. Update then
 * rebuilds the rotation, view and projection matrices and the frustum from that state. When
 * metrics are on, Update also copies Position into a position metric, and it raises UpdateComplete
 * last. Initialize(Game) has to run before any Update, because Update reads Game.GraphicsDevice
 * for the aspect ratio. Forward and RotationMatrix only reflect yaw, pitch and roll once Update
 * has run.
 */
using Firefly.Input;
using Firefly.Metrics;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Firefly.Components.Cameras
{
    public abstract class CameraBase : ICamera
    {
        #region | IFireflyComponent Implementation |

        private Game _game;

        public bool PreventRollover { get; set; }

        /// <summary>
        /// Sets the defaults that subclasses apply from their constructors. FieldOfView is in
        /// degrees and is converted in UpdateMatrices. The Forward of (1,0,0) set here lasts only
        /// until the first Update: with zero angles, that Update replaces it with the rotation
        /// matrix's forward, (0,0,-1).
        /// </summary>
        virtual protected void Initialize(Game game)
        {
            Game = game;
            NearClipPlane = 0.1f;
            FarClipPlane = 20000;
            FieldOfView = 45.0f;

            Position = new Vector3(0, 0, -20);
            Forward = new Vector3(1, 0, 0);
            
            TranslationStep = 2f;
            // Divisor for mouse deltas in Rotate. With 200, a 100-unit horizontal move changes yaw
            // by 0.5 radians.
            RotationClamp = 200;

            PreventRollover = true;

            Enabled = true;
        }

        /// <summary>
        /// Matches binding names exactly and ignores any other name; the state argument is not
        /// used. Each call moves the camera by one TranslationStep, and ProcessInput calls this
        /// once per pressed key map.
        /// </summary>
        virtual protected void ProcessKeyboardInput(string binding, IMappingState state)
        {
            switch (binding)
            {
                case ("Forward"):
                    TranslateForward(TranslationStep); break;
                case ("Backward"):
                    TranslateBackward(TranslationStep); break;
                case ("Up"):
                    TranslateUp(TranslationStep); break;
                case ("Down"):
                    TranslateDown(TranslationStep); break;
                case ("Left"):
                    TranslateLeft(TranslationStep); break;
                case ("Right"):
                    TranslateRight(TranslationStep); break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the "Rotate" binding carrying a FireflyVector2State has an effect. Its value goes
        /// to Rotate, where X drives yaw and Y drives pitch.
        /// </summary>
        virtual protected void ProcessMouseInput(string binding, IMappingState state)
        {
            switch (binding)
            {
                case ("Rotate"):
                    if (state is FireflyVector2State)
                    {
                        FireflyVector2State stateResult = state as FireflyVector2State;
                        Rotate(stateResult.Value.ToVector3());
                    } break;

            }
        }


        #endregion

        #region | ICamera Implementation |

        public float Yaw { get; set; }

        public float Pitch { get; set; }

        public float Roll { get; set; }

        public Matrix ProjectionMatrix { get; protected set; }

        public Matrix ViewMatrix { get; protected set; }

        public Matrix WorldViewMatrix { get; protected set; }

        public float NearClipPlane { get; set; }

        public int FarClipPlane { get; set; }

        public float FieldOfView { get; set; }

        public BoundingFrustum BoundingFrustum { get; protected set; }
        
        #endregion

        #region | IFireflyComponent Implementation |
        
        /// <summary>
        /// The setter rejects null, since Update reads Game.GraphicsDevice on every enabled frame.
        /// </summary>
        public Game Game
        {
            get
            {
                return _game;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "The reference to the main Game object cannot be null.");
                }
                else
                {
                    _game = value;
                }
            }
        }

        public virtual void Initialize()
        { }

        #region | IFireflyUpdateable Implementation |

        #region | Events |

        /// <summary>
        /// Backing delegates for the three events below. Their add and remove accessors are marked
        /// Synchronized, so subscription changes lock on this instance.
        /// </summary>
        private FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> _updateOrderChanged;
        private FireflyEventWithTime<IFireflyUpdateable> _updateComplete;
        private FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> _enabledChanged;

        private bool _enabled;
        private int _updateOrder;

        public event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _updateOrderChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _updateOrderChanged -= value;
            }
        }

        public event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _updateComplete += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _updateComplete -= value;
            }
        }

        public event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _enabledChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _enabledChanged -= value;
            }
        }

        #endregion

        /// <summary>
        /// The event fires on every set, even when the value does not change. The set made in
        /// Initialize happens before anyone can have subscribed.
        /// </summary>
        public virtual bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;

                if (_enabledChanged != null)
                {
                    _enabledChanged(this, new EnabledChangedEventArgs(_enabled));
                }
            }
        }

        /// <summary>
        /// As with Enabled, UpdateOrderChanged is raised on every assignment, carrying the new
        /// value.
        /// </summary>
        public virtual int UpdateOrder
        {
            get
            {
                return _updateOrder;
            }
            set
            {
                _updateOrder = value;

                if (_updateOrderChanged != null)
                {
                    _updateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder));
                }
            }
        }

        /// <summary>
        /// A disabled camera rebuilds nothing, leaves the metric unchanged and raises no
        /// UpdateComplete. Matrices are rebuilt first, so UpdateComplete subscribers see this
        /// frame's view, projection and frustum.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                UpdateMatrices(Game.GraphicsDevice.Viewport.AspectRatio);

                if (_positionMetric != null)
                {
                    _positionMetric.Position = Position;
                }

                if(_updateComplete != null)
                {
                    _updateComplete(this, gameTime);
                }
            }
        }

        /// <summary>
        /// Builds the rotation, Forward, the view and projection matrices and the frustum from yaw,
        /// pitch, roll and Position.
        /// </summary>
        protected void UpdateMatrices(float aspectRatio)
        {
            RotationMatrix = Matrix.CreateFromYawPitchRoll(Yaw, Pitch, Roll);
            // Forward is taken from the rotation, so yaw 0, pitch 0, roll 0 gives (0,0,-1).
            Forward = RotationMatrix.Forward;

            // FieldOfView is converted from degrees here: 45 becomes about 0.785 radians.
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FieldOfView), aspectRatio, NearClipPlane, FarClipPlane);
            // Looks at the point one unit along Forward from Position, with world up as the up
            // vector.
            ViewMatrix = Matrix.CreateLookAt(Position, (Position + Forward), Vector3.Up);
            // Multiplying by Identity leaves ViewMatrix unchanged, so this equals view times
            // projection.
            WorldViewMatrix = Matrix.Identity * ViewMatrix * ProjectionMatrix;

            // The frustum is rebuilt on every call, so it follows the current Position and
            // orientation.
            BoundingFrustum = new BoundingFrustum(ViewMatrix * ProjectionMatrix);
        }

        #endregion

        #region | IDisposable Implementation |
        
        /// <summary>
        /// Gets a value which specifies whether the game component has been disposed.
        /// </summary>
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Runs the explicit cleanup path and then suppresses the finalizer, which would otherwise
        /// repeat the cleanup with disposing false.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Provides explicit cleanup for the camera.
        /// </summary>
        /// <param name="disposing">Specifies whether the method was called explicitly.</param>
        private void Dispose(bool disposing)
        {
            // Only explicit disposal turns metrics off and releases the metric list; the finalizer
            // path just marks the camera disposed.
            if (disposing)
            {
                MetricsEnabled = false;
            }

            IsDisposed = true;
        }
        /// <summary>
        /// For classes that hold unmanaged resources, this method allows the garbage collector to call the Dispose method even if the programmer does not explicitly call the method or implement the IDisposable interface.
        /// </summary>
        ~CameraBase()
        {
            Dispose(false);
        }

        #endregion

        #endregion

        #region | IMoveable3D Implementation |

        public Vector3 Forward { get; protected set; }

        public Matrix RotationMatrix { get; protected set; }

        public float TranslationStep { get; set; }

        public float RotationClamp { get; set; }

        /// <summary>
        /// Moves along Forward, so pitch counts too: looking up while moving forward also gains
        /// height. From (0,0,-20) with zero angles, a step of 2 gives (0,0,-22).
        /// </summary>
        public virtual void TranslateForward(float value)
        {
            Position = Position + (Forward * value);
        }

        public virtual void TranslateBackward(float value)
        {
            // This and the other lateral moves read RotationMatrix, which keeps its default value
            // until the first Update. Before that first Update they do not move along the camera's
            // axes.
            Position = Position + (RotationMatrix.Backward * value);
        }

        public virtual void TranslateUp(float value)
        {
            Position = Position + (RotationMatrix.Up * value);
        }

        public virtual void TranslateDown(float value)
        {
            Position = Position + (RotationMatrix.Down * value);
        }

        public virtual void TranslateLeft(float value)
        {
            Position = Position + (RotationMatrix.Left * value);
        }

        public virtual void TranslateRight(float value)
        {
            Position = Position + (RotationMatrix.Right * value);
        }

        /// <summary>
        /// Each component is negated and divided by RotationClamp. With a clamp of 200, an input of
        /// (100,-50,0) lowers yaw by 0.5 and raises pitch by 0.25. A RotationClamp of zero would
        /// give infinite or NaN angles.
        /// </summary>
        public virtual void Rotate(Vector3 value)
        {
            Pitch += (-value.Y / RotationClamp);
            Yaw += (-value.X / RotationClamp);
            Roll += (-value.Z / RotationClamp);

            // Pitch is held to plus or minus pi/2 so the view cannot tip over the vertical. Yaw
            // and roll stay unbounded.
            if (PreventRollover)
            {
                if (Pitch > MathHelper.PiOver2)
                {
                    Pitch = MathHelper.PiOver2;
                }
                if (Pitch < -MathHelper.PiOver2)
                {
                    Pitch = -MathHelper.PiOver2;
                }
            }
        }

        #endregion

        #region | ISpatial3D Implementation |

        public Vector3 Position { get; set; }

        public virtual void SetPosition(float x, float y, float z)
        {
            Position = new Vector3(x, y, z);
        }

        #endregion

        #region | IInputProcessor Implementation |

        /// <summary>
        /// Keyboard maps act only while pressed, so a held key moves the camera on every call.
        /// Mouse maps act only when their state changed. Gamepad and other device types are
        /// ignored.
        /// </summary>
        public virtual void ProcessInput(List<IInputMap> inputMaps)
        {
            foreach (IInputMap inputMap in inputMaps)
            {
                switch (inputMap.DeviceType)
                {
                    case (HIDType.Keyboard):
                        // Keyboard map states are read as IFireflyButtonState, and the cast result
                        // is used without a null check.
                        if ((inputMap.State as IFireflyButtonState).Pressed)
                        {
                            ProcessKeyboardInput(inputMap.Binding, inputMap.State);
                        } break;
                    case(HIDType.Mouse):
                        if (inputMap.State.StateChanged)
                        {
                            ProcessMouseInput(inputMap.Binding, inputMap.State);
                        } break;
                    case(HIDType.GamePad):
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion

        #region | IExposeMetrics |

        /// <summary>
        /// Non-null only while metrics are enabled; Update checks it before writing Position.
        /// </summary>
        private PositionMetric _positionMetric;
        private bool _metricsEnabled;

        /// <summary>
        /// Each true assignment rebuilds the metric list from scratch. Each false assignment clears
        /// the list and sets Metrics to null.
        /// </summary>
        public bool MetricsEnabled
        {
            get
            {
                return _metricsEnabled;
            }
            set
            {
                _metricsEnabled = value;

                if (_metricsEnabled)
                {
                    InitializeMetrics();
                }
                else
                {
                    DeinitializeMetrics();
                }
            }
        }

        public List<IMetric> Metrics { get; protected set; }

        /// <summary>
        /// Creates a fresh list holding a single position metric, which Update then refreshes every
        /// enabled frame.
        /// </summary>
        public virtual void InitializeMetrics()
        {
            Metrics = new List<IMetric>();
            _positionMetric = new PositionMetric();

            Metrics.Add(_positionMetric);
        }

        /// <summary>
        /// Drops the position metric first so Update stops writing to it, then empties the list and
        /// sets Metrics to null.
        /// </summary>
        public virtual void DeinitializeMetrics()
        {
            _positionMetric = null;
            if (Metrics != null)
            {
                Metrics.Clear();
            }
            Metrics = null;
        }

        #endregion
    }
}
