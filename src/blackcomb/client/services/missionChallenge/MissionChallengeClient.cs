/*
 * Keeps a local copy of mission challenges sorted by status into open, completed and rewarded
 * dictionaries keyed by challenge id. UpdateMissionChallenges puts each fetched challenge into the
 * dictionary for its status and removes it from the other two, so an id sits in at most one of
 * them; completed and rewarded arrivals raise events. MarkQuestForRewardCollection moves a
 * completed challenge to rewarded locally and hands its rewards to the challenges client.
 * NewChallenges is only created and cleared in this class.
 */
using System.Collections.Generic;

using blackcomb.client.services.challenges;
using blackcomb.common.services.missionChallenge;
using blackcomb.common.services.challenges;
using MissionChallengeStatusType = blackcomb.common.services.missionChallenge.MissionStatus;

namespace blackcomb.client.services.missionChallenge
{
public class MissionChallengeClient {
	private readonly ChallengesClient _challengesClient;

	public MissionChallengeClient (ChallengesClient challengesClient)
	{
		_challengesClient = challengesClient;

		OpenChallenges      = new Dictionary<long, MissionChallengeDto>();
		CompletedChallenges = new Dictionary<long, MissionChallengeDto>();
		RewardedChallenges  = new Dictionary<long, MissionChallengeDto>();
		NewChallenges		= new Dictionary<long, MissionChallengeDto>();
	}


	//- Fields, Properties & Events
	
	public Dictionary<long, MissionChallengeDto> OpenChallenges      { get; private set; }
	public Dictionary<long, MissionChallengeDto> CompletedChallenges { get; private set; }
	public Dictionary<long, MissionChallengeDto> RewardedChallenges  { get; private set; }
	public Dictionary<long, MissionChallengeDto> NewChallenges       { get; private set; }

	public event System.Action<MissionChallengeDto>   OnChallengeCompleted;
	public event System.Action<MissionChallengeDto>   OnChallengeRewarded;


	//- Methods

	public void ClearChallenges ()
	{
		OpenChallenges.Clear();
		CompletedChallenges.Clear();
		RewardedChallenges.Clear();
		NewChallenges.Clear();
	}

	/// <summary>
	/// A null response or list is ignored, statuses other than the three listed are skipped, and
	/// the events fire for every completed or rewarded entry in each response, even when the
	/// challenge already had that status.
	/// </summary>
	public void UpdateMissionChallenges (FetchChallengeResponse response)
	{
		if (response != null && response.MissionChallenges != null) {
			foreach (var missionChallenge in response.MissionChallenges) {
				switch(missionChallenge.Status) {
					case MissionChallengeStatusType.OPEN:
					    CompletedChallenges.Remove (missionChallenge.Id);
					    RewardedChallenges.Remove (missionChallenge.Id);

						OpenChallenges [missionChallenge.Id] = missionChallenge;

						break;
					case MissionChallengeStatusType.COMPLETED:
						OpenChallenges.Remove (missionChallenge.Id);
						RewardedChallenges.Remove (missionChallenge.Id);

						CompletedChallenges [missionChallenge.Id] = missionChallenge;

						if (OnChallengeCompleted != null) {
							OnChallengeCompleted(missionChallenge);
						}
						break;
					case MissionChallengeStatusType.REWARDED:
						OpenChallenges.Remove (missionChallenge.Id);
						CompletedChallenges.Remove (missionChallenge.Id);

						RewardedChallenges [missionChallenge.Id] = missionChallenge;

						if (OnChallengeRewarded != null) {
							OnChallengeRewarded(missionChallenge);
						}
						break;
				}
			}
		}
	}

	/// <summary>
	/// Only challenges currently in CompletedChallenges move; open or unknown ids are ignored, and
	/// no OnChallengeRewarded event is raised here.
	/// </summary>
	public void MarkQuestForRewardCollection (long challengeId)
	{
		MissionChallengeDto missionChallenge;
		if (CompletedChallenges.TryGetValue (challengeId, out missionChallenge)) {
			CompletedChallenges.Remove (challengeId);

			RewardedChallenges [challengeId] = missionChallenge;
			_challengesClient.ApplyReward(missionChallenge.Rewards);
		}
	}

	/// <summary>
	/// Matches on the challenge's sim def id rather than the dictionary key, searching open, then
	/// completed, then rewarded, and returns the first hit or null.
	/// </summary>
	public MissionChallengeDto GetChellengeById (long simDefId)
	{
		foreach(KeyValuePair<long, MissionChallengeDto> kvp in OpenChallenges)
		{
			if(ChallengeHelpers.GetChallengeSimDefId(kvp.Value.Challenge) == simDefId)
			{
				return kvp.Value;
			}
		}

		foreach(KeyValuePair<long, MissionChallengeDto> kvp in CompletedChallenges)
		{
			if(ChallengeHelpers.GetChallengeSimDefId(kvp.Value.Challenge) == simDefId)
			{
				return kvp.Value;
			}
		}

		foreach(KeyValuePair<long, MissionChallengeDto> kvp in RewardedChallenges)
		{
			if(ChallengeHelpers.GetChallengeSimDefId(kvp.Value.Challenge) == simDefId)
			{
				return kvp.Value;
			}
		}

		return null;
	}

	/// <summary>
	/// NewChallenges is not part of this total.
	/// </summary>
	public int MissionChallengesCount
	{
		get	{
			return OpenChallenges.Count + CompletedChallenges.Count + RewardedChallenges.Count;
		}
	}
}
}
