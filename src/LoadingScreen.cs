/*
 * Declares an empty UIScreen subtype with no behaviour of its own.
 */
using UnityEngine;

public class LoadingScreen : UIScreen
{

	public LoadingScreen()
	{

	}

}
