/*
 * Turns collision detection on for every child Rigidbody only while ProjectData reports the
 * desktop editor, and off otherwise, reapplying this on enable and on each mode switch.
 */
using System.Collections.Generic;
using UnityEngine;
using Varwin;
using Varwin.Public;

namespace SupportLibrary.Physics
{
    public class EditorOnlyCollisionDetection : MonoBehaviour, ISwitchModeSubscriber
    {
        private Rigidbody[] _rigidbodies;
        /// <summary>
        /// The child list is found once, on first access, and cached, so rigidbodies added to
        /// children later are not covered.
        /// </summary>
        private IEnumerable<Rigidbody> Rigidbodies => _rigidbodies ??= GetComponentsInChildren<Rigidbody>();

        private void OnEnable()
        {
            UpdateRigidbodies();
        }

        public void OnSwitchMode(GameMode newMode, GameMode oldMode)
        {
            UpdateRigidbodies();
        }

        private void UpdateRigidbodies()
        {
            foreach (var rigidbody in Rigidbodies)
            {
                rigidbody.detectCollisions = ProjectData.IsDesktopEditor;
            }
        }
    }
}
