/*
 * Connects a processor to a list of input maps as an updateable component: each enabled Update
 * passes every registered map to the processor and then raises UpdateComplete with the frame's
 * time. Enabled and UpdateOrder raise their change events on each assignment, even when the value
 * is unchanged, and Dispose disposes each registered map.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Firefly.Input
{
    public class InputBinding : IFireflyUpdateable, IDisposable
    {

        #region Properties
        private bool _enabled;
        private int _updateOrder;
        public IInputProcessor Processor { get; set; }
        public List<IInputMap> InputMaps { get; protected set; }
        #endregion

        public InputBinding(IInputProcessor processor)
        {
            Processor = processor;
            InputMaps = new List<IInputMap>();
            // Going through the property raises EnabledChanged, but no handler can be attached
            // yet, so only the field changes.
            Enabled = true;
        }

        public void RegisterInputMap(IInputMap inputMap)
        {
            // The list accepts duplicates, so a map registered twice is handed to the processor
            // twice and disposed twice.
            InputMaps.Add(inputMap);
        }

        #region Updateable
        /// <summary>
        /// Private backing events let the public events use explicit add and remove accessors while
        /// the class raises them directly.
        /// </summary>
        private event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> _updateOrderChanged;
        private event FireflyEventWithTime<IFireflyUpdateable> _updateComplete;
        private event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> _enabledChanged;

        public event FireflyEvent<IFireflyUpdateable, UpdateOrderChangedEventArgs> UpdateOrderChanged
        {
            add { _updateOrderChanged += value; }
            remove { _updateOrderChanged -= value; }
        }
        public event FireflyEventWithTime<IFireflyUpdateable> UpdateComplete
        {
            add { _updateComplete += value; }
            remove { _updateComplete -= value; }
        }
        public event FireflyEvent<IFireflyUpdateable, EnabledChangedEventArgs> EnabledChanged
        {
            add { _enabledChanged += value; }
            remove { _enabledChanged -= value; }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (_enabledChanged != null)
                    _enabledChanged(this, new EnabledChangedEventArgs(_enabled));
            }
        }

        public virtual int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                _updateOrder = value;
                if (_updateOrderChanged != null)
                    _updateOrderChanged(this, new UpdateOrderChangedEventArgs(_updateOrder));
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            // When disabled, neither the processor runs nor UpdateComplete fires.
            if (Enabled)
            {
                Processor.ProcessInput(InputMaps);

                if (_updateComplete != null)
                    _updateComplete(this, gameTime);
            }
        }
        #endregion

        #region Disposable
        public bool IsDisposed { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Maps are disposed only on the explicit path; the finalizer just sets IsDisposed.
                foreach (var inputMap in InputMaps)
                    inputMap.Dispose();
            }

            IsDisposed = true;
        }

        ~InputBinding()
        {
            Dispose(false);
        }
        #endregion

    }
}
