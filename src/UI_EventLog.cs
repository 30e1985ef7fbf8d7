/*
 * Animates one log line: Appear sizes the background to the text and slides the line in from the
 * side, MoveToY shifts it vertically, and RemoveStart lifts it to y = hight before marking it
 * ready for destruction. The public state field records each phase, and iTween calls the
 * completion methods by name on this object, which is why they can be private.
 */
using UnityEngine;

public class UI_EventLog : CachedObject 
{

	public enum State{

		AppearWait,
		Appear,
		Idle,
		Move,
		Remove,
		DestroyWait,
	}

	public const float hight = 32;

	public	UISprite	bg;
	public	UILabel 	label;

	private	Vector3	basePos;
	public State state;

	public void Appear(string text, float delay, bool isLeft)
	{
		label.text = text;
		bg.width = label.width;
		if(isLeft == true)
		{
			// The background sits half its width to one side of the anchor, extending left when
			// isLeft and right otherwise.
			bg.transform.localPosition = new Vector3(-bg.width * 0.5f, 0, 0);
		}else{
			bg.transform.localPosition = new Vector3(bg.width * 0.5f, 0, 0);
		}
		basePos = this.transform.localPosition;
		if(isLeft == true)
		{
			this.transform.localPosition = basePos + new Vector3(label.width, 0, 0);
		}else{
			this.transform.localPosition = basePos + new Vector3(-label.width, 0, 0);
		}

		iTween.MoveTo(
			this.gameObject,
			iTween.Hash( "position", basePos, "islocal", true, "time", 0.5f, "delay", delay, "oncomplete","OnCompleteMove")
		);
	}

	private void OnCompleteMove()
	{
		state = State.Idle;
	}

	///********************************************************************
	/// @brief	移動
	/// @param	時間（デフォルトは0.3秒
	public void MoveToY(float localY,float time = 0.3f)
	{
		state = State.Move;

		iTween.MoveTo(
			this.gameObject,
			iTween.Hash( "y", localY, "islocal", true, "time", time, "oncomplete","OnCompleteMove")
		);
	}
	
	/// <summary>
	/// isFlow removes the line at once in 0.1 seconds; otherwise it lingers 0.5 seconds and rises
	/// over 0.3 seconds.
	/// </summary>
	public void RemoveStart(bool isFlow = false)
	{
		state = State.Remove;

		if(isFlow == true)
		{
			iTween.MoveTo(
				this.gameObject,
				iTween.Hash( "y", hight, "islocal", true, "time", 0.1f, "oncomplete","OnCompleteRemove")
			);
		}else{
			iTween.MoveTo(
				this.gameObject,
				iTween.Hash( "y", hight, "islocal", true, "time", 0.3f, "delay", 0.5f, "oncomplete","OnCompleteRemove")
			);
		}
	}

	private void OnCompleteRemove()
	{
		state = State.DestroyWait;
	}

	void Update () 
	{
	}

	public override void Release()
	{
		// Returns the line to its first phase and clears its tweens before the base release.
		state = State.AppearWait;
		Util.RemoveiTween(this.gameObject, true);
		base.Release();
	}
}
