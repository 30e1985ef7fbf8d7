/*
 * Slides one text banner in from outside its parent panel to the panel's horizontal centre with
 * iTween, and tracks its progress in state.
 */
using UnityEngine;

public class UI_BossAppearLog : MonoBehaviour {

	[SerializeField]
	private UISprite bg;
	[SerializeField]
	private UILabel label;

	public const float hight = 32f;
	private Vector3 endPos;
	public UIPanel parentPanel;

	public State state = State.AppearWait;

	void Start () 
	{
	}

	public void Appear( string text, float delay, float y, bool isRight )
	{
		label.text = text;
		bg.width = label.width;
		// The start x is half the panel width plus half the label width away from the centre, so
		// the label begins fully outside the panel; e.g. panel 640 and label 200 give x = 420 on
		// the right and -420 on the left.
		transform.localPosition = new Vector3( (isRight ? 1 : -1) * (parentPanel.width / 2 + label.width / 2), y, 0 );
		endPos = new Vector3( 0, y, 0 );

		// iTween sends onstart and oncomplete by name to this object. So state stays AppearWait
		// until the delay ends, is Appear during the 0.5 s move, then becomes Idle.
		iTween.MoveTo( this.gameObject, 
			iTween.Hash( "position", endPos, "islocal", true, "time", 0.5f, "delay", delay, "onstart", "OnStartAppear", "oncomplete", "OnCompleteMove" ) );
	}

	private void OnStartAppear()
	{
		state = State.Appear;
	}

	private void OnCompleteMove()
	{
		state = State.Idle;
	}

	void Update () 
	{
	}

	public enum State{
		AppearWait,
		Appear,
		Idle
	}
}
