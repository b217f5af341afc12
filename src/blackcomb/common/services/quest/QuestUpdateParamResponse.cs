namespace blackcomb.common.services.quest
{
	/// <summary>
	/// Values of BlackcombQuestUpdateOutputParam.status.
	/// </summary>
	public static class QuestUpdateParamResponse
	{
		public const string SUCCESS = "SUCCESS";
	}
}
