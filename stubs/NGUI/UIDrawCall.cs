// Stand-in for NGUI's UIDrawCall: the batch a visible widget is drawn in; here only the panel that
// draws it, as callers look it up to refresh that panel.
public class UIDrawCall
{
	public UIPanel panel;
}
