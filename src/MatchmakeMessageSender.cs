/*
 * Builds the matchmaking messages and passes them to the SkyNetManager given at construction.
 * There are four kinds: a seed, a seed acknowledgement, a player's party as JSON, and a
 * prepare-game signal. Each kind is sent with its own numeric code, and the two signals carry no
 * payload.
 */
using System.Collections.Generic;
using blackcomb.common.services.players;
using common.x.tinyjson;
using online.common.services.photon;
using GARLETOR.SkyNet;

public class MatchmakeMessageSender
{
	private SkyNetManager skyNetManager;

	public MatchmakeMessageSender(SkyNetManager skyNetManager)
	{
		this.skyNetManager = skyNetManager;
	}

	public void SendSeed(int seed)
	{
		Dictionary<object, object> dictionary = new Dictionary<object, object>();
		dictionary["ᮥꝨ᱂qꞮ቙ሲᖇᑢ꠭ᄭॏᅱྰᘖᛵᙦῐᕻῠḲꞬᮡȊᩮ᷄ƔǊꑢ"] = seed;
		skyNetManager.SendData(100, dictionary, null, true);
	}

	public void SendSeedAck()
	{
		skyNetManager.SendData(101, null, null, true);
	}

	public void SendCharacter(BlackcombPartyDTO partyDTO)
	{
		Dictionary<object, object> dictionary = new Dictionary<object, object>();
		// Both SendCharacter overloads serialize without type hints, include public properties and
		// send under code 102. They store the JSON under different dictionary keys, so a receiver
		// has to check the key that matches the overload used.
		dictionary["∹∲»Ⅱ¢∳·ⅼⅤ∨∷∻Ⅹ∽→∠ⅳ∦≤≪⅄∬∜ⅴKc\u220a≫"] = JSON.Dump(partyDTO, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties);
		skyNetManager.SendData(102, dictionary, null, true);
	}

	public void SendCharacter(PlayerPartyRecord player)
	{
		Dictionary<object, object> dictionary = new Dictionary<object, object>();
		dictionary["ᵑᵚթϷ؋ηïǃ̹ʹɾ˅Kʻˉ४ॠӷᴿ═¿£З۰ӭӢ۠՚Կٹ௵"] = JSON.Dump(player, EncodeOptions.NoTypeHints | EncodeOptions.IncludePublicProperties);
		skyNetManager.SendData(102, dictionary, null, true);
	}

	public void SendPrepareGame()
	{
		skyNetManager.SendData(104, null, null, true);
	}
}
