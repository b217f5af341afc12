// Class: BlackcombPopScreenOnKeyPress
//
// The back key of the game's screens: pops the screen it sits on (see OnKeyPressPopOrActions).
//
public class BlackcombPopScreenOnKeyPress : OnKeyPressPopOrActions
{
}
