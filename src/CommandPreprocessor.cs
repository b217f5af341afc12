using GARLETOR;
using System.Collections.Generic;
using UnityEngine;

public class CommandPreprocessor : MonoBehaviour
{
    private List<SimCommand> bufferedCommandList;
    private ISimSynchro synchro;
    private BlackUnitySim unitySim;

    //start tick and inserting the new tick state
    private int frameCountSimulationTick;
    private bool tickSimulationNextFrame;

    public void Initialize(BlackUnitySim unitySim, ISimSynchro synchro)
    {
        this.unitySim = unitySim;
        this.synchro = synchro;
        bufferedCommandList = new List<SimCommand>();
    }

    public void InsertCommand(SimCommand command)
    {
        //List might contain two PathUpdated command if the player is spamming the pathing confirm button. In this case, replace the old one.
        //Replace with the same psychology that we hit confirm, update the path, and wait a bit (frame) to see if we haven't actually hit confirm again
        if (!CheckForOverride(command))
        {
            bufferedCommandList.Add(command);
        }
        if (ShouldTickSimulation(command))
        {
            tickSimulationNextFrame = true;
            frameCountSimulationTick = Time.frameCount + 1;
        }
        else if (command.CommandType == (int)SimCommand.Type.USE_ABILITY)
        {
            synchro.AddCommand(command);
            bufferedCommandList.Remove(command);
        }
        else if (command.CommandType == (int)SimCommand.Type.BATTLE_INPUT)
        {
            synchro.AddCommand(command);
            bufferedCommandList.Remove(command);    //Battle input is a frame by frame event, wont send more than one of them
        }
    }

    void Update()
    {
        if (tickSimulationNextFrame && Time.frameCount >= frameCountSimulationTick)
        {
            tickSimulationNextFrame = false;
            TickSimulation();
        }
    }

    private void TickSimulation()
    {
        for (int i = 0; i < bufferedCommandList.Count; ++i)
        {
            synchro.AddCommand(bufferedCommandList[i]);
        }
        bufferedCommandList.Clear();
        synchro.InduceTick();
    }

    private bool CheckForOverride(SimCommand command)
    {
        if (command.CommandType == (int) SimCommand.Type.FINISH_PATH_UPDATED ||
            command.CommandType == (int) SimCommand.Type.BATTLE_INPUT)
        {
            if (bufferedCommandList.Find(c => c.CommandType == command.CommandType) != null)
            {
                ReplaceDuplicateCommand(command);
                return true;
            }
        }
        return false;
    }

    private void ReplaceDuplicateCommand(SimCommand command)
    {
        //List might contain more than one of these commands if the event keeps being fired within the delay. In this case, replace the old one
        for (int i = bufferedCommandList.Count-1; i >= 0; i--)
        {
            if (bufferedCommandList[i].CommandType == command.CommandType)
            {
                bufferedCommandList[i] = command;
            }
        }
    }

    private bool ShouldTickSimulation(SimCommand command)
    {
        if (command.CommandType == (int) SimCommand.Type.SELECTED ||
            command.CommandType == (int) SimCommand.Type.SELECTION_CLEARED ||
            command.CommandType == (int) SimCommand.Type.REPLAY ||
            command.CommandType == (int) SimCommand.Type.STOP_REPLAY ||
            command.CommandType == (int) SimCommand.Type.ACTION_SELECTED ||
            (command.CommandType == (int) SimCommand.Type.USE_ABILITY && !unitySim.IsAutoplay))
        {
            return true;
        }
        return false;
    }
}
