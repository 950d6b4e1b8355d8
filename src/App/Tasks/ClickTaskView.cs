/*
 * Places a clickable task button over a scene anchor. After the base class sizes and positions the
 * hole image, Setup moves the action button onto the anchor, sizes it to the hole's scaled size,
 * and mirrors it when it sits right of the origin. GetHoleRect pads small holes to a minimum size,
 * and the base text placement reads that padded rect through the virtual call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vector2 = UnityEngine.Vector2;

namespace Branovia.BitcoinDealer.App.Tasks
{
	public class ClickTaskView : HoleTaskView
	{
		public override void Setup(TaskItem taskItem)
		{
			base.Setup(taskItem);

			TaskAnchor anchor = FindObjectsOfType<TaskAnchor>().First(a => a.Task == taskItem.Task);

			_actionButton.transform.position = anchor.transform.position;
			
			// Size is sizeDelta times localScale, so a 10x10 hole at scale 1.2 gives a 12x12
			// button.
			Vector2 spriteSize = _holeImage.GetComponent<RectTransform>().sizeDelta;
			Vector3 spriteScale = _holeImage.GetComponent<RectTransform>().localScale;
			_actionButton.GetComponent<RectTransform>().sizeDelta = new Vector2(spriteSize.x * spriteScale.x,
			                                                             spriteSize.y * spriteScale.y);

			if (_actionButton.transform.position.x > 0)
			{
				// Negating the x scale flips the button horizontally without moving it.
				_actionButton.transform.localScale = new Vector3(_actionButton.transform.localScale.x * -1,
				                                          _actionButton.transform.localScale.y,
				                                          _actionButton.transform.localScale.z);            
			}            
		}
		
		protected override Rect GetHoleRect()
		{
			RectTransform rt = _holeImage.GetComponent<RectTransform>();
			float width = rt.sizeDelta.x * rt.localScale.x;
			float height = rt.sizeDelta.y * rt.localScale.y;

			Rect holeRect = new Rect(
				rt.position.x - width / 2,
				rt.position.y - height / 2,
				width,
				height
				);

			// Holes narrower than 3 units become 3 wide. With the button at x > 0 the rect stays
			// centred: x 5, width 1 (5..6) becomes 4..7. Otherwise it is shifted right: 5..6
			// becomes 6..9.
			if (holeRect.width < 3)
			{
				if (_actionButton.transform.position.x > 0)
				{
					holeRect.position = new Vector2(holeRect.position.x - (3 - holeRect.width) / 2, holeRect.position.y);
				}
				else
				{
					holeRect.position = new Vector2(holeRect.position.x + (3 - holeRect.width) / 2, holeRect.position.y);					
				}
				holeRect.width = 3;
			}

			// Heights under 2.4 become 2.4 and stay centred: y 0, height 1 (0..1) becomes
			// -0.7..1.7.
			if (holeRect.height < 2.4f)
			{
				holeRect.position = new Vector2(holeRect.position.x, holeRect.position.y - (2.4f - holeRect.height) / 2);
				holeRect.height = 2.4f;
			}

			Debug.Log("[CTV] GetHoleRect : " + holeRect);

			return holeRect;
		}
	}
}
