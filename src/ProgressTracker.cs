/*
 * Tracks weighted task completion as a fraction. TaskDone adds weight times partial completion,
 * and GetProgress divides that sum by the total. For example, 4 tasks with 1.5 done gives 0.375. A
 * total of zero reports 1, and nothing clamps the result, so lowering the total can push it above
 * 1.
 */
using UnityEngine;

public class ProgressTracker
{

    private float m_totalTasks;
    private float m_tasksCount;

    public ProgressTracker(int totalTasks)
    {
        m_totalTasks = totalTasks;
    }

    public void DecreaseTotalTasks(float decrement)
    {
        m_totalTasks -= decrement;
    }

    public void ResetTracker()
    {
        m_tasksCount = 0;
    }

    public void TaskDone(float weight = 1.0f, float incrementalPercentOfCompletion = 1.0f)
    {
        m_tasksCount += weight * incrementalPercentOfCompletion;
    }

    public float GetProgress()
    {
        if (m_totalTasks == 0)
        {
            return 1.0f;
        }
        return m_tasksCount / m_totalTasks;
    }
}
