/*
 * Base for the game's message handlers that holds the multiplayer object for subclasses;
 * HandleMessage only passes the message to the network library's base handler and returns whether
 * that handler consumed it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BlackMessageHandler : GARLETOR.SkyNet.MessageHandler
{
    protected BlackMultiplayer multiplayer;
    
    public BlackMessageHandler(BlackMultiplayer multiplayer, GARLETOR.SkyNet.SkyNetManager skyNetManager) : base(skyNetManager)
    {
        this.multiplayer = multiplayer;
    }
    
	public override bool HandleMessage(byte code, Dictionary<object, object> content, int senderId)
	{
        if(base.HandleMessage(code, content, senderId))
        {
            return true;
        }
        return false;
	}
}
