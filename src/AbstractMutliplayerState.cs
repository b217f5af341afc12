/*
 * Base for multiplayer state components. Init stores the shared multiplayer object and network
 * manager, which BlackMultiplayer.ChangeState relies on before it calls AddListeners and Enable,
 * or RemoveListeners and Disable, on a switch.
 */
using UnityEngine;

public abstract class AbstractMutliplayerState : MonoBehaviour
{
    protected bool isInit;
    
    protected BlackMultiplayer multiplayer;
    protected GARLETOR.SkyNet.SkyNetManager skyNetManager;
    
    public virtual void Init(BlackMultiplayer multiplayer, GARLETOR.SkyNet.SkyNetManager skyNetManager)
    {
        this.multiplayer = multiplayer;
        this.skyNetManager = skyNetManager;
    }
    
    public virtual void AddListeners()
    {
        
    }
    
    public virtual void RemoveListeners() 
    {
        
    }
	
    public abstract void Enable();
    public abstract void Disable();
}
