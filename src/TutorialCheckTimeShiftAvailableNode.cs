/*
 * Tutorial node that completes when the simulation offers more than one time period and the
 * requested periods are among them. It needs both Past and Future when both flags are set, and
 * otherwise whichever one is set. It fails when one period or none is available, when a requested
 * period is missing, or when neither flag is set.
 */
using System;
using System.Collections.Generic;
using BehaviourTreeInternal;
using BTree;
using Lornetro;


    public class TutorialCheckTimeShiftAvailableNode : BehaviourTreeNode
    {
        public bool checkPast = true;
        public bool checkFuture = true;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            BlackUnitySim blackSim = BlackcombServiceLocator.Get<BlackUnitySim>();
            List<SimTimePeriods> timePeriods = blackSim.GetAvailablePeriods();

            // Example: a list with only Past fails even when only checkPast is set, because the
            // count must exceed one.
            if (timePeriods.Count > 1)
            {
                // Both flags need both periods, so a list of Past and one period other than Future
                // fails.
                if (checkPast && checkFuture)
                {
                    if (timePeriods.Contains(SimTimePeriods.Past) && timePeriods.Contains(SimTimePeriods.Future))
                    {
                        return STATUS.STATE_COMPLETE;
                    }
                    else
                    {
                        return STATUS.STATE_FAILED;
                    }
                }
                else if (checkPast)
                {
                    if (timePeriods.Contains(SimTimePeriods.Past))
                    {
                        return STATUS.STATE_COMPLETE;
                    }
                    else
                    {
                        return STATUS.STATE_FAILED;
                    }
                }
                else if (checkFuture)
                {
                    if (timePeriods.Contains(SimTimePeriods.Future))
                    {
                        return STATUS.STATE_COMPLETE;
                    }
                    else
                    {
                        return STATUS.STATE_FAILED;
                    }
                }
                else
                {
                    return STATUS.STATE_FAILED;
                }
            }

            return STATUS.STATE_FAILED;
        }
    }
