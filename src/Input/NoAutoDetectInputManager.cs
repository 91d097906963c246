/*
 * Implements IDetectInputTypeService without any detection. The input type is whatever the
 * serialized field holds, and only the keyboard and mouse device IDs listed below are reported as
 * available. LateUpdate notifies subscribers when the field differs from the last value seen, so
 * changing it in the inspector raises one event on the next frame.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Session;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Cyrotor.Mercury.Input
{
    public class NoAutoDetectInputManager : Manager, IDetectInputTypeService
    {
        [SerializeField]
        private Cyrotor.Framework.Input.InputType currentInputType = Cyrotor.Framework.Input.InputType.MouseAndKeyboard;
        /// <summary>
        /// Starts at the enum's default value, so the first LateUpdate raises an event if the
        /// serialized type differs from that default.
        /// </summary>
        private Cyrotor.Framework.Input.InputType previousInputType;

        public InputType GetLastInputType()
        {
            return currentInputType;
        }

        public bool IsDeviceAvailable(InputDeviceID deviceType)
        {
            switch (deviceType)
            {
                case InputDeviceID.Keyboard1:
                case InputDeviceID.Mouse2:

                    return true;

                default:

                    return false;
            }
        }

        private InputTypeChanged inputTypeChangedEvent;

        public void Subscribe(InputTypeChanged callback)
        {
            this.inputTypeChangedEvent += callback;
        }

        public void Unsubscribe(InputTypeChanged callback)
        {
            this.inputTypeChangedEvent -= callback;
        }

        protected override IEnumerator DoBindServices()
        {
            yield return base.DoBindServices();
            Services.AddService<IDetectInputTypeService>(this);
        }

        private void LateUpdate()
        {
            if (this.currentInputType != this.previousInputType)
            {
                this.previousInputType = this.currentInputType;
                this.inputTypeChangedEvent?.Invoke(this.currentInputType);
            }
        }
    }
}
