using System.Collections.Generic;

/// <summary>
/// The leaderboard sub-categories of the game's master data.
/// </summary>
public class LeaderboardSubCategoryMasterStaticDataHolder
{
	public List<LeaderboardSubCategoryMasterStaticData> subCategories = new List<LeaderboardSubCategoryMasterStaticData>();

	public List<LeaderboardSubCategoryMasterStaticData> GetSubCategoriesByCategory(LeaderboardCategoryId categoryId)
	{
		return subCategories.FindAll(x => x.CategoryId == categoryId);
	}
}
