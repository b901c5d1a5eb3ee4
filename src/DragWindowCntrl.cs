/*
 * Drags a RectTransform window with the mouse and keeps it inside the screen. BeginDrag must run
 * before Drag, because it stores the pointer-to-window offset that Drag subtracts.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragWindowCntrl : MonoBehaviour {

	private RectTransform window;

	private Vector2 delta;

	void Awake() {
		window = transform as RectTransform;
	}

	public void BeginDrag() {
		delta = (Vector2)(Input.mousePosition - window.position);
	}

	public void Drag() {
		Vector2 newPosV2 = (Vector2)Input.mousePosition - delta;
		Vector2 scaledWindowSize = new Vector2(window.rect.width * transform.root.lossyScale.x, window.rect.height * transform.root.lossyScale.y);
		// Edges come from the pivot and the window size scaled by the root's lossyScale. Example:
		// width 200, scale 1, pivot x 0.5, new x 50. The left edge is at -50, so x is clamped to
		// 100.
		Vector2 leftTop = new Vector2(newPosV2.x - window.pivot.x * scaledWindowSize.x, newPosV2.y - window.pivot.y * scaledWindowSize.y);
		Vector2 rightTop = new Vector2(newPosV2.x + (1 - window.pivot.x) * scaledWindowSize.x, newPosV2.y + (1 - window.pivot.y) * scaledWindowSize.y);

		if(leftTop.x < 0) {
			newPosV2.x = window.pivot.x * scaledWindowSize.x;
		} else if(rightTop.x > Screen.width) {
			newPosV2.x = Screen.width - (1 - window.pivot.x) * scaledWindowSize.x;
		}

		if(leftTop.y < 0) {
			newPosV2.y = window.pivot.y * scaledWindowSize.y;
		} else if(rightTop.y > Screen.height) {
			newPosV2.y = Screen.height - (1 - window.pivot.y) * scaledWindowSize.y;
		}

		window.position = newPosV2;
	}
}
