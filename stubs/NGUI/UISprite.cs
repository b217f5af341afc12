// Stand-in for NGUI's UISprite: a widget showing a named sprite of an atlas.
public class UISprite : UIBasicSprite
{
	private UIAtlas mAtlas;
	private string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				mChanged = true;
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mChanged = true;
			}
		}
	}
}
