/*
 * Declares a screen type that adds nothing to UIScreen's behaviour.
 */
using UnityEngine;

public class BlockingScreen : UIScreen   {

  
}
