/*
 * Shows a "current/max" character count for a watched UILabel, with the current count in a second
 * colour once it exceeds max. Open sets the label and the limit. Update redraws only when the text
 * length changes.
 */
using UnityEngine;

public class UI_Label_Counter : FeatureBase
{
	public const string UI_PATH = "UI_Label_Counter";
	
	[SerializeField] public UILabel m_Counter;
	
	private UILabel m_Label;
	private int max;
	
	private int prevLength = -1;
	
	private void Awake()
	{
	}
	
	public void Open(UILabel m_Label, int max)
	{
		this.m_Label = m_Label;
		this.max = max;
		SetLength();
	}
	
	private void SetLength()
	{
		if (m_Label!=null) {
			int curLength = m_Label.text.Length;
			if (curLength!=prevLength) {
				prevLength = curLength;
				string color = curLength<=max?"[c06e3c]":"[a40000]";
				string str = string.Format("{0}{1}[-][c06e3c]/{2}[-]", color, curLength, max);
				
				m_Counter.text = str;
			}			
		}
	}
	
	private void Update()
	{
		SetLength();
	}
}
