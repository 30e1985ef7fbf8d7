// Stand-in for NGUI's UISpriteData: where one sprite lies in its atlas texture, in pixels.
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x = 0;
	public int y = 0;
	public int width = 0;
	public int height = 0;
}
