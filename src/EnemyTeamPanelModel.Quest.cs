/*
 * Adds a private field holding a quest's sim definition to this panel model.
 */
using Lornetro;

partial class EnemyTeamPanelModel
{
    private SimQuestDefinition questSimDef;
}
