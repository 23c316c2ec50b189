using UnityEngine;
using UnityEngine.Events;
using Varwin.Consts;
using Varwin.Public;

namespace SupportLibrary
{
	/// <inheritdoc cref="Varwin.Public.IGrabStartAware" />
	/// <inheritdoc cref="Varwin.Public.IGrabEndAware" />
	/// <inheritdoc cref="Varwin.Public.IVarwinInputAware" />
	/// <inheritdoc cref="MonoBehaviour" />
	public class ValveWheelBehaviour : MonoBehaviour, IGrabStartAware, IVarwinInputAware, IGrabEndAware
	{
		/// <summary>
		/// Child that will visually move and rotate in VR (usually some mesh object)
		/// </summary>
		public Transform ValveWheelVisual;

		/// <summary>
		/// Axis for wheel rotation
		/// </summary>
		public Vector3 Axis;

		/// <summary>
		/// Number of full turns
		/// </summary>
		public int NumberOfTurns;

		/// <summary>
		/// Absolutely needed for desktop mode
		/// </summary>
		public Transform WheelKernel;

		/// <summary>
		/// Axis for <see cref="WheelKernel"/> translation
		/// </summary>
		public Vector3 KernelAxis;

		/// <summary>
		/// Translation step for <see cref="WheelKernel"/>
		/// </summary>
		public float KernelStep = 0.01f;

		/// <summary>
		/// Event triggered when the wheel turned to the right <see cref="Axis"/>
		/// </summary>
		public UnityEvent OnReachedRight;

		/// <summary>
		/// Event triggered when the wheel turned to the left <see cref="Axis"/>
		/// </summary>
		public UnityEvent OnReachedLeft;

		/// <summary>
		/// Event triggered when the wheel turned 
		/// </summary>
		public UnityEvent<float> OnValueChanged;

		/// <summary>
		/// Momentary threshold for detection when the wheel changed its turning direction
		/// </summary>
		public float ExtremeAngleDetectionThreshold = 0.1f;

		/// <summary>
		/// Value of the wheel status, from 0 to 1.
		/// </summary>
		public float CurrentValue
		{
			// Divides by 360 * NumberOfTurns, so with zero turns this is not a finite value.
			get => CurrentWheelAngle / GetMaximalAngle();
			set
			{
				CurrentWheelAngle = value * GetMaximalAngle();
				UpdatePosition();
			}
		}

		/// <summary>
		/// Current value of wheel state in angles
		/// </summary>
		public float CurrentWheelAngle { get; private set; }

		/// <summary>
		/// Hand gameobject
		/// </summary>
		private Transform _hand;

		/// <summary>
		/// Last frame hand position
		/// </summary>
		private Vector3 _previousPosition;

		/// <summary>
		/// Cached transform object
		/// </summary>
		private Transform _thisTransform;

		/// <summary>
		/// Kernel start local position
		/// </summary>
		private Vector3 _kernelStartLocalPosition;

		/// <summary>
		/// Unity Awake <see cref="MonoBehaviour.Awake"/>.
		/// </summary>
		private void Awake()
		{
			_thisTransform = transform;
			// The kernel offset is measured from this start position; the kernel is optional.
			_kernelStartLocalPosition = WheelKernel ? WheelKernel.localPosition : default;
			Reset();
		}

		/// <summary>
		/// Unity Update <see cref="MonoBehaviour.Update"/>.
		/// </summary>
		private void Update()
		{
			if (!_hand)
			{
				return;
			}

			var visualPosition = ValveWheelVisual.position;

			// Both directions are taken from the wheel centre, so only the hand's swing around the
			// centre turns the wheel.
			var from = (_previousPosition - visualPosition).normalized;
			var to = (_hand.position - visualPosition).normalized;

			// Axis is local to the visual, so it is converted to a world direction to match the
			// hand positions.
			var axis = (ValveWheelVisual.TransformPoint(Axis) - visualPosition).normalized;

			var projectedFrom = Vector3.ProjectOnPlane(from, axis);
			var projectedTo = Vector3.ProjectOnPlane(to, axis);

			var direction = Vector3.SignedAngle(projectedFrom, projectedTo, axis);
			var wheelAngle = CurrentWheelAngle + direction;

			var maxAngle = GetMaximalAngle();

			// With zero or negative turns the angle is left unclamped and the wheel spins freely.
			if (NumberOfTurns > 0)
			{
				wheelAngle = Mathf.Clamp(wheelAngle, 0f, maxAngle);
			}

			// The direction check makes the edge event fire only while still pushing into the
			// stop, e.g. with 2 turns, at 0 deg moving left.
			if (wheelAngle <= ExtremeAngleDetectionThreshold && direction < 0f)
			{
				OnReachedLeft?.Invoke();
			}

			if (wheelAngle >= maxAngle - ExtremeAngleDetectionThreshold && direction > 0f)
			{
				OnReachedRight?.Invoke();
			}

			// E.g. 360 of 720 gives 0.5.
			OnValueChanged?.Invoke(wheelAngle / maxAngle);

			// The edge checks above compare against the new angle before it is stored.
			CurrentWheelAngle = wheelAngle;

			// Stored after use, so the next frame measures rotation only since this frame.
			_previousPosition = _hand.position;

			UpdatePosition();
		}
		/// <inheritdoc cref="IGrabStartAware.OnGrabStart"/>
		public void OnGrabStart(GrabingContext context)
		{
			_hand = context.GameObject.transform;
			_previousPosition = _hand.position;
		}

		/// <inheritdoc cref="IGrabEndAware.OnGrabEnd"/>
		public void OnGrabEnd()
		{
			Reset();
		}
		
		/// <summary>
		/// Allows you to set state of wheel
		/// </summary>
		/// <param name="state">State, from 0 to 1</param>
		public void SetWheelState(float state)
		{
			CurrentWheelAngle = state * GetMaximalAngle();
			UpdatePosition();
		}

		/// <summary>
		/// Update visual and kernel position
		/// </summary>
		private void UpdatePosition()
		{
			// Only the angle within one turn shows, e.g. 450 deg is drawn as 90, while the full
			// angle still drives the kernel.
			ValveWheelVisual.localRotation = Quaternion.AngleAxis(NormalizeEulerAngle(CurrentWheelAngle), Axis);
			SetKernelPosition();
		}

		/// <summary>
		/// Reset wheel transforms
		/// </summary>
		private void Reset()
		{
			_hand = null;

			// We need snap between collider and model
			_thisTransform.position = ValveWheelVisual.position;
			_thisTransform.rotation = ValveWheelVisual.rotation;
		}

		/// <summary>
		/// Base end angle normalization
		/// </summary>
		private static float NormalizeEulerAngle(float angle)
		{
			var newAngle = angle % 360;
			if (newAngle < 0)
			{
				newAngle += 360;
			}

			return newAngle;
		}

		/// <summary>
		/// Max wheel angle by number of turns
		/// </summary>
		private float GetMaximalAngle()
		{
			return 360f * NumberOfTurns;
		}

		/// <summary>
		/// Set kernel translation
		/// </summary>
		private void SetKernelPosition()
		{
			if (WheelKernel)
			{
				// Kernel travel is KernelStep per full turn, e.g. 3 turns at 0.01 moves 0.03 at
				// full value.
				WheelKernel.localPosition = _kernelStartLocalPosition + KernelAxis * (CurrentWheelAngle / 360f * KernelStep);
			}
		}
	}
}
