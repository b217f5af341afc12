/*
 * Presents a modifier definition together with an optional owned item instance, giving its
 * localized text, icon and expiry timing. Expiry is judged against the server time that the
 * healthcheck client projects, so an item counts as active only while its expiry time is later
 * than that projected time.
 */
using System;
using Lornetro;
using TalviNia;
using online.common.services.itemtx;
using online.client.services.healthcheck;

public partial class ModifierViewModel
{
    SimModifierDefinition simDefinition;
    ItemInstanceDTO itemDto;
    
    public ModifierViewModel(SimModifierDefinition simDefinition, ItemInstanceDTO itemDto = null)
    {
        this.simDefinition = simDefinition;
        this.itemDto = itemDto;
    }
    
    public DateTime? ServerTime
    {
        get
        {
            IServerDateTimeProvider serverDateTimeProvider = BlackcombOnlineManager.Instance.Client.HealthcheckClient as IServerDateTimeProvider;
            return serverDateTimeProvider.ProjectedServerTime;
        }
    }
    
    public ModifierTimerState ExpiryState
    {
        get
        {
            // An item with no expiry time, no item at all, or an expiry time already past all
            // produce NON_EXPIRABLE rather than a separate expired state.
            if (this.itemDto != null
                && this.itemDto.expiryTime.HasValue
                && this.itemDto.expiryTime.Value > this.ServerTime.Value)
            {
                return ModifierTimerState.ACTIVE;   
            }
            
            return ModifierTimerState.NON_EXPIRABLE;
        }
    }
    
    public TimeSpan TimeSpanToExpire
    {
        get
        {
            if (this.ExpiryState == ModifierTimerState.ACTIVE)
            {
                // Only reached in the ACTIVE state, where an expiry time exists and is later than
                // the server time; an expiry 90 seconds after the projected server time gives a
                // span of 90 seconds.
                return (TimeSpan)(this.itemDto.expiryTime - this.ServerTime);
            }
            
            return TimeSpan.Zero;
        }
    }
    
    public string Name
    {
        get { return LocManager.Instance.GetLocString(this.simDefinition.locName); }
    }
    
    public string Description
    {
        get { return LocManager.Instance.GetLocString(this.simDefinition.locDescription); }
    }
    
    public DateTime? ExpiryDate
    {
        get
        {
            // Returns the raw expiry time whether or not it has already passed.
            if (this.itemDto != null)
            {
                return this.itemDto.expiryTime;
            }
            
            return null;
        }
    }
    
    public string Icon
    {
        get { return this.simDefinition.icon; }
    }
}
