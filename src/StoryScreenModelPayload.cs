/*
 * Empty payload type for the story screen, carrying nothing beyond its base.
 */
using UnityEngine;
using online.common;
using TalviNia;

public class StoryScreenModelPayload : ScreenModelPayload
{
	public StoryScreenModelPayload() { }
}
