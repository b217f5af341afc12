/*
 * Names concrete instantiations of the tinyjson generic decoders for game, networking and
 * challenge types, so ahead-of-time compilation includes them even though they are otherwise
 * reached only through runtime type arguments. Nothing here runs. Each local's type fixes the
 * generic argument of the matching MakeInto call through its out parameter. DecodeArray,
 * DecodeDictionary and DecodeList take explicit type arguments instead.
 */
using blackcomb.common.services.challenges;
using blackcomb.common.services.inventory;
using blackcomb.common.services.players;
using blackcomb.client;
using blackcomb.client.services.match;
using Lornetro;
using GARLETOR;
using common.x.tinyjson;
using common.x.tinyjson.Serialization;

/// <summary>
/// Sits in the global namespace, so it does not clash with the class of the same name inside
/// common.x.tinyjson.
/// </summary>
internal static class AOTCompilerHints
{
	/// <summary>
	/// Private and called from nowhere in this class; only the type arguments in its body matter. A
	/// newly decoded type needs a local and a call added here.
	/// </summary>
	private static void _CompilerHints_DoNotCallAnywhere()
	{
		// int types
		fpInt32 fp5;
		// These locals are never assigned before use, which is allowed because MakeInto receives
		// them as out parameters.
		InteractionType it;
		SimActionCategory sac;
		SimTimePeriods tp;
		SimActionType at;
		SimEventBehaviourTypes set;
		SimEventState es;
		SimEventTypes et;
		SimItemAffinityTypes sia;
		SimAgentTypes ast;
		SimObjectiveType sot;
		SimDialoguePosition dp;
		SimDialogueType dt;
		SimStoryType st;
		SimLootTableOperator slt;
		SimLootType slt2;
		SimRuleFunction srf;
		SimLockState sls;
		SimModifierOp smo;
		SimModifierDomain smd;
		SimModifierTarget smt;
		SimTeamResourceModifier.TeamResourceTypes str;
		MessageCode mc;
		MatchmakeMessageHandler.MatchmakeCode mmc;
		PhotonNetworkingMessage pnm;
		PhotonTargets pt;
		PhotonLogLevel pll;
		LobbyType lt;
		CloudRegionCode crc;
		CloudRegionFlag crf;
		ServerConnection sc;
		ConnectionState cs;
		PeerState ps;
		DisconnectCause dc;
		JoinType jt;
		SimConvertType scc;
		PunTeams.Team pt2;
		ServerSettings.HostingOption ho;
		ViewSynchronization vs;
		OnSerializeTransform os;
		OnSerializeRigidBody os2;
		OwnershipOption oo;
		SimDataTypes sdt;
		SimEventTriggerResults sets;
		TutorialEvents te;
		SimAbilityIndex sai;
		CharacterAbilityHelper.LevelValues lv;
		SimBattleDialogueWindow sbdw;
		SimBattleDialogueType sbdt;
		MultipleAudioSource.MultipleAudioFormat maf;
		TextKickers.KickerType kt;
		SimTransformModeBehaviour.TransformType t;
		StarRewardState sr;
		SimDailyChallengesDefinition sdc;
		SimAchievementChallengeDefinition sac2;
		FetchChallengeResponse fcr;
		BlackcombPlayerDTO bpd;

		// Each call only contributes its inferred type argument, so a local declared above without
		// a call here adds nothing. For example, out fp5 yields MakeInto for fpInt32.
		JSON.MakeInto(null, out fp5);
		JSON.MakeInto(null, out it);
		JSON.MakeInto(null, out sac);
		JSON.MakeInto(null, out tp);
		JSON.MakeInto(null, out at);
		JSON.MakeInto(null, out set);
		JSON.MakeInto(null, out es);
		JSON.MakeInto(null, out et);
		JSON.MakeInto(null, out sia);
		JSON.MakeInto(null, out ast);
		JSON.MakeInto(null, out sot);
		JSON.MakeInto(null, out dp);
		JSON.MakeInto(null, out dt);
		JSON.MakeInto(null, out st);
		JSON.MakeInto(null, out slt);
		JSON.MakeInto(null, out slt2);
		JSON.MakeInto(null, out srf);
		JSON.MakeInto(null, out sls);
		JSON.MakeInto(null, out smo);
		JSON.MakeInto(null, out smd);
		JSON.MakeInto(null, out smt);
		JSON.MakeInto(null, out str);
		JSON.MakeInto(null, out mc);
		JSON.MakeInto(null, out mmc);
		JSON.MakeInto(null, out pnm);
		JSON.MakeInto(null, out pt);
		JSON.MakeInto(null, out pll);
		JSON.MakeInto(null, out lt);
		JSON.MakeInto(null, out crc);
		JSON.MakeInto(null, out crf);
		JSON.MakeInto(null, out sc);
		JSON.MakeInto(null, out cs);
		JSON.MakeInto(null, out ps);
		JSON.MakeInto(null, out dc);
		JSON.MakeInto(null, out jt);
		JSON.MakeInto(null, out scc);
		JSON.MakeInto(null, out pt2);
		JSON.MakeInto(null, out ho);
		JSON.MakeInto(null, out vs);
		JSON.MakeInto(null, out os);
		JSON.MakeInto(null, out os2);
		JSON.MakeInto(null, out oo);
		JSON.MakeInto(null, out sdt);
		// InteractionResultType has no local because DecodeArray takes its type through an
		// explicit argument rather than an out parameter.
		JSON.DecodeArray<InteractionResultType>(null);

		JSON.MakeInto(null, out sets);
		JSON.MakeInto(null, out te);
		JSON.MakeInto(null, out sai);
		JSON.MakeInto(null, out lv);
		JSON.MakeInto(null, out sbdw);
		JSON.MakeInto(null, out sbdt);
		JSON.MakeInto(null, out maf);
		JSON.MakeInto(null, out kt);
		JSON.MakeInto(null, out t);
		JSON.MakeInto(null, out sr);
		JSON.MakeInto(null, out sdc);
		JSON.MakeInto(null, out sac2);
		JSON.MakeInto(null, out fcr);
		JSON.MakeInto(null, out bpd);

		// Every key and value pairing is its own instantiation. DecodeDictionary<long, long> does
		// not cover DecodeDictionary<long, List<long>>, so each combination that is decoded must
		// appear separately.
		JSON.DecodeDictionary<int, bool>(null);
		JSON.DecodeDictionary<int, int>(null);
		JSON.DecodeDictionary<long, long>(null);
		JSON.DecodeDictionary<long, System.Collections.Generic.List<long>>(null);
		JSON.DecodeDictionary<string, object>(null);
		JSON.DecodeDictionary<int, object>(null);
		JSON.DecodeDictionary<string, string>(null);
		JSON.DecodeDictionary<string, long[]>(null);
		JSON.DecodeDictionary<string, int>(null);
		JSON.DecodeList<ChallengeItem>(null);

		// Nested types count as their own arguments too, so this value type gets its own entry
		// alongside the primitive dictionaries above.
		JSON.DecodeDictionary <int, BlackcombInGameNotificationsClient.LocationNotificationState> (null);
    }
}
