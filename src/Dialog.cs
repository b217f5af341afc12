// Class: Dialog
//
// One line of a dialog cut scene: who says it, what they say, and on which
// side of the screen.
//
public class Dialog
{
    public enum ActorType
    {
        PLAYER,
        ENEMY,
        NPC,
    }

    public enum DialogPosition
    {
        LEFT,
        RIGHT,
    }

    public CharacterViewModel characterModel;
    public string text;
    public ActorType actorType;
    public DialogPosition position;
}
