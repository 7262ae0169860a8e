/*
 * Ties one input processor to a list of input maps; each Update while Enabled hands the whole list
 * to the processor and then raises UpdateComplete. The Enabled and UpdateOrder setters raise their
 * change events on every assignment, even when the value is unchanged.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Firefly.Framework;

namespace Firefly.Input
{
    public class InputBinding : ICanUpdate
    {
        public IInputProcessor Processor { get; set; }

        public List<IInputMap> InputMaps { get; protected set; }

        /// <summary>
        /// Maps are appended without any duplicate check, so one map added twice appears twice in
        /// the list passed to the processor.
        /// </summary>
        public void RegisterInputMap(IInputMap inputMap)
        {
            this.InputMaps.Add(inputMap);
        }

        public event GenericEvent<ICanUpdate, UpdateOrderChangedEventArgs> UpdateOrderChanged;
        public event TimeEvent<ICanUpdate> UpdateComplete;
        public event GenericEvent<ICanUpdate, EnabledChangedEventArgs> EnabledChanged;

        private bool _enabled = true;

        /// <summary>
        /// InputMaps starts empty; Processor is not checked, and a null one makes the first enabled
        /// Update throw a NullReferenceException.
        /// </summary>
        public InputBinding(IInputProcessor processor)
        {
            Processor = processor;
            InputMaps = new List<IInputMap>();
        }

        #region Implementation of ICanUpdate

        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;

                if (this.EnabledChanged != null)
                {
                    EnabledChanged(
                        this, new EnabledChangedEventArgs(_enabled));
                }
            }
        }

        private int _updateOrder;

        public virtual int UpdateOrder
        {
            get { return _updateOrder; }
            set
            {
                // The old value is captured before the overwrite so the event can report both the
                // new and the previous order.
                int oldOrder = _updateOrder;
                _updateOrder = value;

                if (UpdateOrderChanged != null)
                {
                    UpdateOrderChanged(
                        this, new UpdateOrderChangedEventArgs(_updateOrder, oldOrder));
                }
            }
        }

        /// <summary>
        /// Processes the input maps registered with this binding.
        /// </summary>
        /// <param name="gameTime">An instance of <see cref="GameTime" />.</param>
        public virtual void Update(GameTime gameTime)
        {
            if (this.Enabled)
            {
                // The live list is passed, not a copy, so maps registered later are seen by the
                // next Update.
                Processor.ProcessInput(InputMaps);

                if (this.UpdateComplete != null)
                {
                    this.UpdateComplete(this, gameTime);
                }
            }
        }

        #endregion
    }
}
