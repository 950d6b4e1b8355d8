/*
 * Copies a scene anchor's sprite, size and position into a hole image, then places the task text
 * beside that hole. Setup finds the TaskAnchor whose Task matches the item. It takes the anchor's
 * look from either a UI RectTransform and Image or a SpriteRenderer, moves the hole onto the
 * anchor, then calls FixTextOverlap. FixTextOverlap reads the virtual GetHoleRect, so subclasses
 * can enlarge the area the text is placed around.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vector2 = UnityEngine.Vector2;
using System;

namespace Branovia.BitcoinDealer.App.Tasks
{
	public class HoleTaskView : TextTaskView
	{
		[SerializeField]
		protected Image _holeImage;

		public override void Setup(TaskItem taskItem)
		{
			base.Setup(taskItem);

			TaskAnchor anchor;
			try
			{
				// First throws when no anchor in the scene matches. The message is logged with the
				// task and the exception is rethrown, so Setup goes no further.
				anchor = FindObjectsOfType<TaskAnchor>().First(a => a.Task == taskItem.Task);
			}
			catch(Exception e)
			{
				Debug.LogError(e.Message + " | " + taskItem.Task);
				throw e;
			}

			RectTransform anchorRectTransform = anchor.GetComponent<RectTransform>();
			// A UI anchor gives the unscaled size. Its sprite and 1.2x scale are copied only if it
			// also has an Image.
			if (anchorRectTransform != null)
			{				
				Vector2 spriteSize = anchorRectTransform.sizeDelta;
				_holeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(spriteSize.x, spriteSize.y);

				if (anchor.GetComponent<Image>() != null)
				{
					_holeImage.sprite = anchor.GetComponent<Image>().sprite;
					_holeImage.GetComponent<RectTransform>().localScale = anchorRectTransform.localScale * 1.2f;
				}
			}
			else
			{
				// For a world-space sprite, the hole takes the sprite's native size and 1.2 times
				// the renderer's scale. With neither component, the hole keeps its own sprite and
				// size.
				SpriteRenderer anchorSpriteRenderer = anchor.GetComponent<SpriteRenderer>();
				if (anchorSpriteRenderer != null)
				{
					_holeImage.sprite = anchorSpriteRenderer.sprite;
					_holeImage.SetNativeSize();

					_holeImage.GetComponent<RectTransform>().localScale = anchorSpriteRenderer.transform.localScale * 1.2f;
				}
			}

			_holeImage.transform.position = anchor.transform.position;
			
			FixTextOverlap();
		}

		/// <summary>
		/// Returns the hole's scaled bounds in world units, treating its position as the centre: a
		/// 2x1 hole at (5,0) gives x 4..6, y -0.5..0.5.
		/// </summary>
		protected virtual Rect GetHoleRect()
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

			return holeRect;
		}

		private void FixTextOverlap()
		{
			RectTransform rtText = _text.GetComponent<RectTransform>();
			float textWidth = rtText.sizeDelta.x * rtText.localScale.x;
			float textHeight = rtText.sizeDelta.y * rtText.localScale.y;			

			RectTransform rtHole = _holeImage.GetComponent<RectTransform>();			

			Rect holeRect = GetHoleRect();
			bool xCorner = false, left = false, right = false;

			// Text goes beside the hole only when the hole is clear of the middle. It goes left of
			// the hole when the hole's centre x > 2 and its left edge ≥ 0, and right of it when
			// centre x < -2 and its right edge ≤ 0. Otherwise it is centred on the hole.
			float xPos;
			if (rtHole.position.x > 2 && holeRect.xMin >= 0)
			{
				xPos = holeRect.xMin - textWidth / 2;
				left = true;
				xCorner = true;
			}
			else if (rtHole.position.x < -2 && holeRect.xMax <= 0)
			{
				xPos = holeRect.xMax + textWidth / 2;
				right = true;
				xCorner = true;
			}
			else
			{
				xPos = rtHole.position.x;
			}

			float yPos;
			// && binds before ||. Text goes above the hole when it is not beside it and the hole's
			// centre y ≤ 0, or when the hole sits low (centre < -1.5, top < 1.5). Below is the
			// mirror case. Otherwise the text is vertically centred. Alignment leans toward the
			// hole, so text left of a low hole uses LowerRight.
			if (!xCorner && rtHole.position.y <= 0 || rtHole.position.y < -1.5f && holeRect.yMax < 1.5f)
			{
				yPos = holeRect.yMax + textHeight / 2;
				_text.GetComponent<Text>().alignment = left ? TextAnchor.LowerRight : right ? TextAnchor.LowerLeft : TextAnchor.LowerCenter;
			}
			else if (!xCorner && rtHole.position.y > 0 || rtHole.position.y > 1.5f && holeRect.yMin > -0.5f)
			{
				yPos = holeRect.yMin - textHeight / 2;
				_text.GetComponent<Text>().alignment = left ? TextAnchor.UpperRight : right ? TextAnchor.UpperLeft : TextAnchor.UpperCenter;
			}
			else
			{
				yPos = rtHole.position.y;
				_text.GetComponent<Text>().alignment = left ? TextAnchor.MiddleRight : right ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
			}
			rtText.position = new Vector2(xPos, yPos);
			
			// If the text's bottom-left corner, or the hole's, is below y 0 and left of x -4, the
			// character is mirrored by negating its x scale and moved to x 3.2.
			float textBottom = yPos - textHeight * 0.5f;
			float textLeft = xPos - textWidth * 0.5f;
			
			if (textBottom < 0 && textLeft < -4f || holeRect.yMin < 0 && holeRect.xMin < -4f)
			{
				RectTransform rtCharacter = _characterImage.GetComponent<RectTransform>();
				rtCharacter.localScale = new Vector3(rtCharacter.localScale.x * -1, rtCharacter.localScale.y, rtCharacter.localScale.z);                
				rtCharacter.position = new Vector3(3.2f, rtCharacter.position.y, rtCharacter.position.z);                
			}
		}
	}
}
