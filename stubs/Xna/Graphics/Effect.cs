// Stand-in for XNA 3.1: Microsoft.Xna.Framework.Graphics.Effect and its parts. Shaders are not
// compiled: parameters exist for any name and keep the values set on them, techniques exist for any
// name and have one pass.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Begin and End apply no state in this stub; in XNA, Begin sets the device up for the current
    /// technique before its passes draw.
    /// </summary>
    public class EffectPool
    {
    }

    public class Effect : GraphicsResource
    {
        internal Effect(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
            Parameters = new EffectParameterCollection();
            Techniques = new EffectTechniqueCollection();
            CurrentTechnique = Techniques["Default"];
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin() { }
        public void Begin(SaveStateMode saveStateMode) { }
        public void End() { }
    }

    public class BasicEffect : Effect
    {
        /// <summary>
        /// The pool argument is ignored in this stub; in XNA, effects built with the same pool
        /// share their parameters.
        /// </summary>
        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
            : base(device)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 DiffuseColor { get; set; }
    }

    public sealed class EffectParameter
    {
        private object _value;

        public void SetValue(Matrix value) { _value = value; }
        public void SetValue(Texture value) { _value = value; }
        public void SetValue(Vector2 value) { _value = value; }
        public void SetValue(Vector3 value) { _value = value; }
        public void SetValue(Vector4 value) { _value = value; }
        public void SetValue(bool value) { _value = value; }
        public void SetValue(float value) { _value = value; }
        public void SetValue(int value) { _value = value; }

        public Matrix GetValueMatrix() { return Get<Matrix>(); }
        public Texture2D GetValueTexture2D() { return _value as Texture2D; }
        public Vector2 GetValueVector2() { return Get<Vector2>(); }
        public Vector3 GetValueVector3() { return Get<Vector3>(); }
        public Vector4 GetValueVector4() { return Get<Vector4>(); }
        public bool GetValueBoolean() { return Get<bool>(); }
        public float GetValueSingle() { return Get<float>(); }
        public int GetValueInt32() { return Get<int>(); }

        private T Get<T>() where T : struct
        {
            return _value is T ? (T)_value : default(T);
        }
    }

    public sealed class EffectParameterCollection
    {
        private readonly Dictionary<string, EffectParameter> _parameters = new Dictionary<string, EffectParameter>();

        public EffectParameter this[string name]
        {
            get
            {
                EffectParameter parameter;
                if (!_parameters.TryGetValue(name, out parameter))
                    _parameters[name] = parameter = new EffectParameter();
                return parameter;
            }
        }
    }

    public sealed class EffectTechnique
    {
        internal EffectTechnique()
        {
            Passes = new EffectPassCollection();
        }

        public EffectPassCollection Passes { get; private set; }
    }

    public sealed class EffectTechniqueCollection
    {
        private readonly Dictionary<string, EffectTechnique> _techniques = new Dictionary<string, EffectTechnique>();

        public EffectTechnique this[string name]
        {
            get
            {
                EffectTechnique technique;
                if (!_techniques.TryGetValue(name, out technique))
                    _techniques[name] = technique = new EffectTechnique();
                return technique;
            }
        }
    }

    public sealed class EffectPass
    {
        /// <summary>
        /// A pass's Begin and End set no device state in this stub, unlike XNA's.
        /// </summary>
        public void Begin() { }
        public void End() { }
    }

    public sealed class EffectPassCollection : IEnumerable<EffectPass>
    {
        private readonly EffectPass[] _passes = { new EffectPass() };

        public EffectPass this[int index] { get { return _passes[index]; } }

        public IEnumerator<EffectPass> GetEnumerator()
        {
            return ((IEnumerable<EffectPass>)_passes).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
