using UnityEngine;

// Class: UserInputBlocker
//
// Blocks the screens below it while an identity flow (login, link) runs.
//
public class UserInputBlocker : BlockingScreen
{
}
