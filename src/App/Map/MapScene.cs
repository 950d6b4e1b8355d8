/*
 * Map location buttons work as a two-step select. The first click on a location selects its button
 * and deselects the others; a click on a button that is already selected asks BitcoinCommonScene
 * to change to that location. Buttons are collected once, in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Map
{
	public class MapScene : MonoBehaviour
	{
		[SerializeField] private IReadOnlyList<StateMapButtonAnim> _stateMapButtonAnims;

		public IReadOnlyList<StateMapButtonAnim> StateMapButtonAnims
		{
			get { return _stateMapButtonAnims; }
		}

		private void Awake()
		{
			_stateMapButtonAnims = FindObjectsOfType<StateMapButtonAnim>().ToList();
		}

		public void OnLocationClicked(Location location)
		{
			foreach (StateMapButtonAnim tmpMapButton in _stateMapButtonAnims)
			{
				if (tmpMapButton.Location == location)
				{
					if (tmpMapButton.CurrentState == StateMapButtonAnim.State.Selected)
					{
						FindObjectOfType<BitcoinCommonScene>().ChangeLocation(location);
						// Stops visiting the remaining buttons, so their states are left as they
						// were.
						break;
					}
					tmpMapButton.CurrentState = StateMapButtonAnim.State.Selected;
				}
				else
				{
					tmpMapButton.CurrentState = StateMapButtonAnim.State.NotSelected;
				}
			}
		}
	}
}
