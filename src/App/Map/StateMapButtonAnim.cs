/*
 * Holds a map button's selection state and copies it to the Animator's integer parameter "State"
 * each time it is set. The enum values 0, 1 and 3 are the numbers the Animator receives, so its
 * transitions must match them.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Map
{
	public class StateMapButtonAnim : MonoBehaviour
	{
		public enum State
		{
			Init = 0,
			NotSelected = 1,
			Selected = 3
		}

		[SerializeField] private Location _location;
		/// <summary>
		/// The parameter name is hashed once, not on every set.
		/// </summary>
		private int _stateHash = Animator.StringToHash("State");

		private Animator _anim;
		private State _state;

		public Location Location
		{
			get { return _location; }
		}

		private void Awake()
		{
			_anim = GetComponent<Animator>();
		}

		public State CurrentState
		{
			get { return _state; }
			set
			{
				_state = value;

				_anim.SetInteger(_stateHash, (int) _state);
			}
		}
		
	}
}
