/*
 * Coroutine and lookup helpers for XR tracked nodes. Node transforms come from the InputAdapter
 * player controller, while WaitForNodePresence polls the XR input device list instead. Only
 * WaitForNodePresence has a timeout; the hand-waiting coroutines end only when their condition
 * holds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.XR;
using Varwin;
using Varwin.PlatformAdapter;

namespace SupportLibrary
{
    public static class XRUtils
    {
        public static IEnumerator WaitForNodePresence(XRNode node, Action<bool> callback = null, float timeout = 30.0f)
        {
            if (ProjectData.PlatformMode != PlatformMode.Vr)
            {
                // Outside VR mode the callback gets false at once, with no waiting.
                callback?.Invoke(false);
                yield break;
            }

            var device = InputDevices.GetDeviceAtXRNode(node);
            // The remaining time is reduced by each frame's deltaTime before the check, so with
            // the default of 30 the loop reports false after about 30 seconds of frames.
            while ((timeout -= Time.deltaTime) > 0.0f)
            {
                if (device.isValid)
                {
                    callback?.Invoke(true);
                    yield break;
                }

                yield return null;

                device = InputDevices.GetDeviceAtXRNode(node);
            }

            callback?.Invoke(false);
        }

        public static Transform GetNodeTransform(XRNode node)
        {
            // TrackingReference maps to the rig transform; any other node throws
            // ArgumentOutOfRangeException.
            return node switch
            {
                XRNode.LeftHand => InputAdapter.Instance.PlayerController.Nodes.LeftHand.Transform,
                XRNode.RightHand => InputAdapter.Instance.PlayerController.Nodes.RightHand.Transform,
                XRNode.Head => InputAdapter.Instance.PlayerController.Nodes.Head.Transform,
                XRNode.TrackingReference => InputAdapter.Instance.PlayerController.Nodes.Rig.Transform,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public static Transform GetHandRootBone(XRNode hand)
        {
            // Takes the first SkinnedMeshRenderer under the node and returns null when none
            // exists.
            var handRenderer = GetNodeTransform(hand).gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            if (handRenderer)
            {
                return handRenderer.rootBone;
            }

            return null;
        }
        
        public static IEnumerator WaitForHandNodeGameObjectPresence(XRNode hand)
        {
            var handRenderer = default(SkinnedMeshRenderer);
            var nodeTransform = GetNodeTransform(hand);
            // Polls once per frame with no timeout, and yields one more frame after the renderer
            // is found.
            while (!handRenderer)
            {
                handRenderer = nodeTransform.GetComponentInChildren<SkinnedMeshRenderer>();
                yield return null;
            }
        }
        
        public static IEnumerator WaitForHandNodeHandGameObjectPresence(XRNode hand)
        {
            // Waits for the player controller nodes first, because GetNodeTransform reads them
            // without null checks.
            yield return new WaitUntil(() => InputAdapter.Instance?.PlayerController?.Nodes != null);
            // Only the two hands are accepted; any other node throws once the coroutine reaches
            // this step.
            yield return hand switch
            {
                XRNode.LeftHand => new WaitUntil(() => IsControllerGameObjectActive(XRNode.LeftHand)),
                XRNode.RightHand => new WaitUntil(() => IsControllerGameObjectActive(XRNode.RightHand)),
                _ => throw new ArgumentOutOfRangeException(nameof(hand), hand, null)
            };
        }

        private static bool IsControllerGameObjectActive(XRNode hand)
        {
            if (InputAdapter.Instance?.PlayerController?.Nodes == null)
            {
	            return false;
            }
                
            // Both hands are looked up whichever is asked for; a missing or destroyed GameObject
            // counts as inactive.
            var leftControllerGameObject = GetNodeTransform(XRNode.LeftHand)?.gameObject;
            var rightControllerGameObject = GetNodeTransform(XRNode.RightHand)?.gameObject;
            
            return hand switch
            {
                XRNode.LeftHand => leftControllerGameObject ? leftControllerGameObject.activeInHierarchy: false,
                XRNode.RightHand => rightControllerGameObject ? rightControllerGameObject.activeInHierarchy : false,
                _ => false
            };
        }
    }
}
