/*
 * Revives a player. The referee revives the id and autoplay is switched off if active. The
 * player's challenger then revives its agents and resets its current agent, and the opposing
 * challenger's current agent is reset too.
 */
using Lornetro;
using GARLETOR;

public class SimCommandRevive : SimCommand, ISimCommandExternal
{
    private int playerId = -1;

    public SimCommandRevive() : base((ushort)SimCommandTypes.Revive)
    {

    }

    public SimCommandRevive(int playerId) : base((ushort)SimCommandTypes.Revive)
    {
        this.playerId = playerId;
    }

    protected override SimCommand Clone()
    {
        return new SimCommandRevive(playerId);
    }

    public override void Run(SimManager simManager)
    {
        BlackSimManager blackSimManager = simManager as BlackSimManager;

        blackSimManager.ActiveState.matchReferee.RevivePlayer(playerId);

        // turn off auto play if on
        if (blackSimManager.ActiveState.IsAutoplay == true)
        {
            blackSimManager.ActiveState.ChangeAutoplayState(blackSimManager, false);
        }

        // revert back to main
        var playerChallenger = blackSimManager.GetPlayerChallengerById(playerId);
        playerChallenger.ReviveAgents();
        playerChallenger.ResetCurrentAgent();

        // reset enemy reminder
        SimPlayerChallenger enemyChallenger = blackSimManager.GetPlayerChallengerById(1 - playerId);
        // The opponent id is 1 - playerId, which relies on exactly two challengers numbered 0 and
        // 1: player 0 resets challenger 1, and player 1 resets challenger 0.
        enemyChallenger.ResetCurrentAgent();
    }
}
