/*
 * Base for UI screens whose Open reports completion through a callback, plus a reusable number
 * badge wired in the Inspector.
 */
using UnityEngine;

public class UIController : MonoBehaviour {
	[System.Serializable]
	public class UIBadge {
		[SerializeField] private UISprite m_SpriteBg;
		[SerializeField] private UILabel m_LabelNum;

		/// <summary>
		/// Font size is reset to 23 because SetAlert enlarges it to 36. Below 1 the badge hides
		/// with text "0"; above 99 it shows "99+", e.g. for 150; otherwise it shows the number
		/// itself, e.g. 42.
		/// </summary>
		public void SetNum(int num) {
			this.m_LabelNum.fontSize = 23;
			if (num < 1) {
				this.m_LabelNum.text = string.Format("0");
				this.m_SpriteBg.gameObject.SetActive(false);
			}
			else if (num > 99) {
				this.m_SpriteBg.gameObject.SetActive(true);
				this.m_LabelNum.text = string.Format("99+");
			}
			else {
				this.m_SpriteBg.gameObject.SetActive(true);
				this.m_LabelNum.text = string.Format("{0}", num);
			}
		}

		public void SetAlert() {
			this.m_SpriteBg.gameObject.SetActive(true);
			this.m_LabelNum.fontSize = 36;
			this.m_LabelNum.text = "!";
		}

		public void SetBadgeVisible(bool isVisible) {
			this.m_SpriteBg.gameObject.SetActive(isVisible);
		}

		public bool GetBadgeVisible() {
			return this.m_SpriteBg.gameObject.activeSelf;
		}
	}

	/// <summary>
	/// The default Open finishes at once, calling onComplete with true when one is given.
	/// </summary>
	public virtual void Open(System.Action<bool> onComplete) {
		if (onComplete != null)
			onComplete(true);
	}

	public virtual void Close() {
	}
}
