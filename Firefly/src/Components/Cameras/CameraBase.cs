/*
 * A base camera component that turns stored yaw, pitch, roll, position and perspective settings
 * into view, projection and frustum values on each enabled update, and moves or turns itself in
 * response to input maps. Key actions shift Position along the current rotation's axes, while
 * mouse motion changes Yaw, Pitch and Roll through Rotate. Update then rebuilds Rotation from
 * those three angles, so the angles are the orientation state that lasts between frames. Load
 * reads a starting pitch and position from an XML element.
 */
namespace Firefly.Components.Cameras
{
	using Firefly.Framework;
	using System.Globalization;
	using Microsoft.Xna.Framework;
	using System.Xml.Linq;
	using Firefly;
	using Input;
    using Vector3Extensions = ExtensionMethods.Vector3Extensions;

	public abstract class CameraBase : ComponentBase, ICamera
	{
		public CameraBase()
		{
			NearClipPlane = 0.1f;
			FarClipPlane = 20000;
			FieldOfView = 45;
			Position = new Vector3(0, 0, -20);
			// Update replaces Rotation with one built from Yaw, Pitch and Roll, so this setting
			// only matters for moves made before the first enabled Update.
			EulerRotation = new Vector3(1, 0, 0);

			TranslationStep = 2;
			// Rotate divides input deltas by this value: a mouse delta of 100 on X changes Yaw by
			// -0.5 radians.
			RotationClamp = 200;
			RotationDelta = 1;

			ResetOnRollover = true;
		}

		#region Properties
		public bool ResetOnRollover { get; set; }

		public float Yaw { get; set; }

		public float Pitch { get; set; }

		public float Roll { get; set; }

		public float NearClipPlane { get; set; }

		public float FarClipPlane { get; set; }

		public float FieldOfView { get; set; }

		public BoundingFrustum BoundingFrustum { get; protected set; }

		/// <summary>
		/// With XNA's row-vector matrices, View is applied first, then Projection.
		/// </summary>
		public Matrix ViewProjection { get { return View * Projection; } }

		public Matrix WorldViewProjection { get { return World * View * Projection; } }
		#endregion

		#region Methods
		public override void Update(GameTime gameTime)
		{
			if (Enabled == true)
			{
				// Any Rotation or EulerRotation assigned since the last update is overwritten
				// here.
				Rotation = Matrix.CreateFromYawPitchRoll(Yaw, Pitch, Roll);

				// FieldOfView is kept in degrees and converted to radians here. The aspect ratio
				// is read from the current viewport on every update, so the projection follows
				// viewport changes.
				Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FieldOfView), Engine.Instance.GraphicsDevice.Viewport.AspectRatio, NearClipPlane, FarClipPlane);
				View = Matrix.CreateLookAt(Position, Position + Rotation.Forward, Vector3.Up);

				// The camera places nothing, so its world is the identity; WorldViewProjection
				// then applies View and Projection once.
				World = Matrix.Identity;

				// Rebuilt from the same matrices each update, so it always matches the current
				// view.
				BoundingFrustum = new BoundingFrustum(View * Projection);

				base.Update(gameTime);
			}
		}
		#endregion

		#region ICamera Members
		public virtual Matrix Projection { get; protected set; }

		public virtual Matrix View { get; protected set; }

		public virtual Matrix World { get; protected set; }
		#endregion

		#region ITransformable3D Members
		public Vector3 Position { get; set; }

		public Vector3 EulerRotation { get { return Rotation.ToVector3(); } set { Rotation = value.ToRotation(); } }

		public Matrix Rotation { get; set; }

		public Vector3 Scale { get; set; }

		#endregion


		#region ISpatial3D Members

		/// <summary>
		/// The box is centred on Position with sides of length Scale. The constructor never sets
		/// Scale, so it stays zero until assigned and the box is a single point.
		/// </summary>
		public BoundingBox BoundingBox { get { return new BoundingBox(Position - (Scale / 2), Position + (Scale / 2)); } }

		public void SetPosition(float x, float y, float z)
		{
			Position = new Vector3(x, y, z);
		}
		#endregion


		#region IInputProcessor Members

		public float TranslationStep { get; set; }

		public float RotationClamp { get; set; }

		public float RotationDelta { get; set; }

		/// <summary>
		/// The move directions come from Rotation, so forward includes the current pitch rather
		/// than staying level.
		/// </summary>
		public virtual void MoveForward(float step)
		{
			Position += Rotation.Forward * step;
		}

		public virtual void MoveBackward(float step)
		{
			Position += Rotation.Backward * step;
		}

		public virtual void MoveUp(float step)
		{
			Position += Rotation.Up * step;
		}

		public virtual void MoveDown(float step)
		{
			Position += Rotation.Down * step;
		}

		public virtual void MoveLeft(float step)
		{
			Position += Rotation.Left * step;
		}

		public virtual void MoveRight(float step)
		{
			Position += Rotation.Right * step;
		}

		/// <summary>
		/// These rotation methods are empty here, so the RotateUp, RotateDown, RotateLeft and
		/// RotateRight key actions do nothing unless a subclass overrides them.
		/// </summary>
		public virtual void RotateUp(float delta)
		{
		}

		public virtual void RotateDown(float delta)
		{
		}

		public virtual void RotateLeft(float delta)
		{
		}

		public virtual void RotateRight(float delta)
		{
		}

		/// <summary>
		/// The deltas are negated: a delta of (40, -20, 0) with RotationClamp 200 subtracts 0.2
		/// from Yaw and adds 0.1 to Pitch.
		/// </summary>
		public virtual void Rotate(Vector3 delta)
		{
			Yaw += -delta.X / RotationClamp;
			Pitch += -delta.Y / RotationClamp;
			Roll += -delta.Z / RotationClamp;

			// When enabled, Pitch is held within plus or minus pi/2 so the view cannot tip past
			// straight up or down. Yaw and Roll are never limited.
			if (ResetOnRollover == true)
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

		public void ProcessKeyMap(KeyMap map)
		{
			// The action runs on the first press and again on every frame the key stays held. An
			// action name not listed below is ignored.
			if (map.IsMapDown == true || map.WasMapHeld == true)
			{
				switch (map.Action)
				{
					case "MoveForward":
					{
						MoveForward(TranslationStep);
						break;
					}
					case "MoveBackward":
					{
						MoveBackward(TranslationStep);
						break;
					}
					case "MoveLeft":
					{
						MoveLeft(TranslationStep);
						break;
					}
					case "MoveRight":
					{
						MoveRight(TranslationStep);
						break;
					}
					case "MoveUp":
					{
						MoveUp(TranslationStep);
						break;
					}
					case "MoveDown":
					{
						MoveDown(TranslationStep);
						break;
					}
					case "RotateUp":
					{
						RotateUp(RotationDelta);
						break;
					}
					case "RotateDown":
					{
						RotateDown(RotationDelta);
						break;
					}
					case "RotateLeft":
					{
						RotateLeft(RotationDelta);
						break;
					}
					case "RotateRight":
					{
						RotateRight(RotationDelta);
						break;
					}
				}
			}
		}

		public void ProcessScrollMap(MouseScrollWheelMap map)
		{
		}

		public void ProcessButtonMap(MouseButtonMap map)
		{
		}

		public void ProcessAxisMap(MouseAxisMap map)
		{
			Rotate(map.PositionDelta.ToVector3());
		}

		public void ProcessButtonMap(GamePadButtonMap map)
		{
		}

		public void ProcessDPadMap(GamePadDPadMap map)
		{
		}

		public void ProcessThumbStickMap(GamePadThumbStickMap map)
		{
		}

		public void ProcessTriggerMap(GamePadTriggerMap map)
		{
		}
		#endregion

		public virtual void Load(XElement element)
		{
			// Element returns null when a child is missing, so both Pitch and Position must be
			// present or reading Value throws.
			string pitch = element.Element("Pitch").Value;
			string position = element.Element("Position").Value;

			if (string.IsNullOrEmpty(pitch) == false)
			{
				switch (pitch)
				{
					// Pitch is set, not the rotation, since Update rebuilds the rotation from Yaw,
					// Pitch and Roll.
					case "Math.PI/2":
					{
						Pitch = -MathHelper.PiOver2;
						break;
					}
					default:
					{
						// A non-numeric pitch leaves the rotation unchanged. The number is read with
						// a dot for decimals whatever the culture.
						float value;
						if (float.TryParse(pitch, NumberStyles.Float, CultureInfo.InvariantCulture, out value) == true)
						{
							Pitch = value;
						}
						break;
					}
				}
			}

			if (string.IsNullOrEmpty(position) == false)
			{
				// The Position element is looked up a second time here.
				Position = Vector3Extensions.Parse(default(Vector3), element.Element("Position").Value);
			}
		}

		public virtual XElement Save()
		{
			return null;
		}

		/// <summary>
		/// Both this method and the finalizer only set Disposed. Suppressing finalization stops the
		/// finalizer from running again after an explicit dispose.
		/// </summary>
		public override void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			Disposed = true;
		}

		~CameraBase() { Dispose(false); }
	}
}
