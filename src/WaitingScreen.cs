using UnityEngine;

// Class: WaitingScreen
//
// Blocks the screens below it while the game waits on something (a purchase,
// a server answer); popped by whoever pushed it.
//
public class WaitingScreen : BlockingScreen
{
}
