/*
 * Tags a scene object with a Task so task views can find and sit over it.
 */
using UnityEngine;
using Branovia.BitcoinDealer.Library.Common;

namespace Branovia.BitcoinDealer.App.Tasks
{
	public class TaskAnchor : MonoBehaviour
	{
		[SerializeField]
		private Task _task;

		public Task Task
		{
			get
			{
				return _task;
			}
		}
	}
}
