/*
 * Tutorial step that starts the full-screen movie movieName on black, cancellable by input, and
 * completes on the same Tick; isPlaying is not cleared here, so later Ticks of this instance do
 * not replay the movie.
 */
using UnityEngine;
using BTree;

public class TutorialPlayMovieNode : BehaviourTreeNode
{
    public string movieName = "Help/HTPMrGarrett";
    private bool isPlaying = false;

    public TutorialPlayMovieNode()
    {
    }

    public override STATUS Tick(BehaviourTree behaviourTree)
    {
        if (BlackcombTutorialManager.isVerbose)
        {
        }

        if (!isPlaying)
        {
            isPlaying = true;
            FullScreenMovieControlMode mode = FullScreenMovieControlMode.CancelOnInput;
            Handheld.PlayFullScreenMovie(movieName, Color.black, mode);
        }

        return STATUS.STATE_COMPLETE;
    }
}
