/*
 * Each constant's value equals its own name. This lets code name a tag without repeating the
 * literal in RagTag attributes or FindTags calls. FindTags compares the value with a tagged
 * object's m_Tag using ==, so the match must be exact, including case.
 */
namespace TalviNia.Tags
{
	// Tag names shared by several prefabs.
	public static class RagTags
	{
		public const string Button_Amount = "Button_Amount";
		public const string Button_Icon_Shard = "Button_Icon_Shard";
		public const string Button_Icon_Stamina = "Button_Icon_Stamina";
		public const string Button_Label = "Button_Label";
		public const string Character_Class_Sprite = "Character_Class_Sprite";
		public const string Clear_Btn = "Clear_Btn";
		public const string Close_Btn = "Close_Btn";
		public const string Ingredient_Count_Label = "Ingredient_Count_Label";
		public const string Ingredient_Label = "Ingredient_Label";
		public const string ItemName_Label = "ItemName_Label";
		public const string Item_BG_Sprite = "Item_BG_Sprite";
		public const string Left_Btn = "Left_Btn";
		public const string PowerUp_Btn = "PowerUp_Btn";
		public const string Price_Label = "Price_Label";
		public const string Right_Btn = "Right_Btn";
		public const string Shards_Sprite = "Shards_Sprite";
		public const string Stamina_Sprite = "Stamina_Sprite";
		public const string VFX_Trigger = "VFX_Trigger";
		public const string VFX_UI_Button_Electric = "VFX_UI_Button_Electric";
		public const string VFX_UI_XPBarGrow = "VFX_UI_XPBarGrow";
	}
}
