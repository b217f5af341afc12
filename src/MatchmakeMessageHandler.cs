/*
 * Handles matchmaking messages by code: a seed set or acknowledgement, the opponent's party
 * formation sent as JSON, and the start-of-round signal. Each is handed to the
 * MatchmakeMultiplayer state.
 */
using System.Collections.Generic;
using UnityEngine;

using blackcomb.common.services.players;
using CharacterRequestCode = MatchmakeMessageHandler.MatchmakeCode;

public class MatchmakeMessageHandler : BlackMessageHandler
{
    // The codes of the matchmaking handshake's messages (MatchmakeMessageSender sends them).
    public enum MatchmakeCode : byte
    {
        SeedSet = 100,
        SeedAck = 101,
        SetPlayerFormation = 102,
        StartRound = 104
    }

    private MatchmakeMultiplayer matchmakeMp;

    public MatchmakeMessageHandler(MatchmakeMultiplayer matchmakeMp, BlackMultiplayer multiplayer, GARLETOR.SkyNet.SkyNetManager skyNetManager) : base(multiplayer, skyNetManager)
    {
        this.matchmakeMp = matchmakeMp;
    }
	
	public override bool HandleMessage(byte code, Dictionary<object, object> content, int senderId)
	{
        // CharacterRequestCode is an alias of MatchmakeCode. Unknown codes return false, so the
        // caller can pass the message on.
        switch(code)
        {
        case (byte)CharacterRequestCode.SeedSet:
            // The indexer throws if the key is missing, and unboxing throws if the entry is not a
            // boxed int.
            int seed = (int)content["ᮥꝨ᱂qꞮ቙ሲᖇᑢ꠭ᄭॏᅱྰᘖᛵᙦῐᕻῠḲꞬᮡȊᩮ᷄ƔǊꑢ"];
            matchmakeMp.SetSeed(seed);
            
            return true;
            
        case (byte)CharacterRequestCode.SeedAck:
            matchmakeMp.SeedAck();
            
            return true;

        case (byte)CharacterRequestCode.SetPlayerFormation:
            string playerPartyString = (string)content["ᵑᵚթϷ؋ηïǃ̹ʹɾ˅Kʻˉ४ॠӷᴿ═¿£З۰ӭӢ۠՚Կٹ௵"];
            // The party string is parsed into a JSON variant, then mapped onto a
            // PlayerPartyRecord, which is passed on as the opponent's party.
            common.x.tinyjson.types.Variant jsonVariant =  common.x.tinyjson.JSON.Load(playerPartyString);
            PlayerPartyRecord opponentParty = null;
            common.x.tinyjson.JSON.MakeInto<PlayerPartyRecord>(jsonVariant, out opponentParty);
            matchmakeMp.SetOpponentCharacters(opponentParty);

            return true;

        case (byte)CharacterRequestCode.StartRound:
            matchmakeMp.PrepareGame();
            return true;

        default:
            return false;
        }
	}
}
