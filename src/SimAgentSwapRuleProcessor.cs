/*
 * Runs the rules one sequence at a time, starting from the lowest Sequence number. Damage and
 * healing change the current rules' counters at once. Turn ends and ticks count their clause and
 * then call Evaluate, whose result tells the caller to keep going, fail, move on with
 * NextSequence, or succeed. The rule objects are changed in place, so Clone copies them along with
 * the current sequence.
 */
using System.Collections.Generic;
using GARLETOR;
using Lornetro;

// Counts a character swap passive's rules, sequence by sequence.
// Results: 0 nothing to do, 1 the rules failed, 2 the sequence is done and another follows, 3 the rules succeeded.
public class SimAgentSwapRuleProcessor
{
    private readonly List<SimAgentSwapRule> _rules;
    /// <summary>
    /// Sequence numbers need not be contiguous: rules numbered 1, 3 and 7 run as three sequences in
    /// that order.
    /// </summary>
    private int _sequence;

    public SimAgentSwapRuleProcessor(List<SimAgentSwapRule> rules)
    {
        _rules = rules ?? new List<SimAgentSwapRule>();
        _sequence = FirstSequence();
    }

    public bool HasRules
    {
        get
        {
            return _rules.Count > 0;
        }
    }

    public SimAgentSwapRuleProcessor Clone()
    {
        SimAgentSwapRuleProcessor copy = new SimAgentSwapRuleProcessor(SimAgentSwapRuleEx.Clone(_rules));
        copy._sequence = _sequence;
        return copy;
    }

    public IList<SimAgentSwapRule> GetRulesForCurrentSequence()
    {
        // FindAll returns a new list on each call, but changing a rule in it changes the
        // processor's rule.
        return _rules.FindAll(rule => rule.Sequence == _sequence);
    }

    public void NextSequence()
    {
        int next = NextSequenceAfter(_sequence);
        // At the last sequence nothing changes and the counters are kept.
        if (next != _sequence)
        {
            _sequence = next;
            ResetCurrentRuleCounters();
        }
    }

    public void ResetAllRuleCounters()
    {
        _sequence = FirstSequence();
        foreach (SimAgentSwapRule rule in _rules)
        {
            rule.Counter = 0;
        }
    }

    public void ResetCurrentRuleCounters()
    {
        foreach (SimAgentSwapRule rule in GetRulesForCurrentSequence())
        {
            rule.Counter = 0;
        }
    }

    // Hits and damage go to the current sequence's armour; returns the damage points it took.
    public int ProcessOnDamage(SimPlayerAgent agent, ref fpInt32 adjustedValue)
    {
        int damagePoints = 0;
        foreach (SimAgentSwapRule rule in GetRulesForCurrentSequence())
        {
            if (rule.IsReached)
            {
                continue;
            }

            // Rules run in list order on one adjustedValue, so a HITS rule absorbs the whole hit
            // and leaves nothing for a later rule.
            if (rule.Rule == SwapTriggerClause.HITS)
            {
                rule.Counter += 1;
                damagePoints += fpInt32.Abs(adjustedValue).ToInt();
                adjustedValue = 0;
            }
            else if (rule.Rule == SwapTriggerClause.DAMAGE && agent.maxHP > 0)
            {
                // Counter is a percentage of maxHP. With maxHP 200, target 50 and Counter 15,
                // capacity is 70: a hit of -120 takes 70, Counter becomes 50 and -50 passes
                // through.
                fpInt32 capacity = ((fpInt32)rule.TargetValue - rule.Counter) * agent.maxHP / 100;
                fpInt32 damage = fpInt32.Abs(adjustedValue);
                fpInt32 taken = damage < capacity ? damage : capacity;
                rule.Counter += taken * 100 / agent.maxHP;
                damagePoints += taken.ToInt();
                adjustedValue = adjustedValue < 0 ? adjustedValue + taken : adjustedValue - taken;
            }
        }
        return damagePoints;
    }

    // Healing mends the current sequence's damage armour first.
    public void ProcessOnHealing(SimPlayerAgent agent, ref fpInt32 adjustedValue)
    {
        foreach (SimAgentSwapRule rule in GetRulesForCurrentSequence())
        {
            if (rule.Rule != SwapTriggerClause.DAMAGE || rule.Counter <= 0 || agent.maxHP <= 0)
            {
                continue;
            }

            // With maxHP 200 and Counter 50, a heal of 40 is used up, Counter drops to 30 and no
            // healing passes through.
            fpInt32 mended = rule.Counter * agent.maxHP / 100;
            fpInt32 heal = fpInt32.Abs(adjustedValue);
            fpInt32 used = heal < mended ? heal : mended;
            rule.Counter -= used * 100 / agent.maxHP;
            adjustedValue = adjustedValue < 0 ? adjustedValue + used : adjustedValue - used;
        }
    }

    public int ProcessOnTurnComplete(SimPlayerAgent agent)
    {
        Count(SwapTriggerClause.TURN);
        // Evaluate runs only here and in Tick, so armour broken by damage is reported at the next
        // turn end or tick.
        return Evaluate();
    }

    public int Tick(SimPlayerAgent agent)
    {
        Count(SwapTriggerClause.ROUNDS);
        return Evaluate();
    }

    private void Count(string clause)
    {
        foreach (SimAgentSwapRule rule in GetRulesForCurrentSequence())
        {
            if (rule.Rule == clause && !rule.IsReached)
            {
                rule.Counter += 1;
            }
        }
    }

    // Broken armour (hits or damage) passes the sequence; running out of turns or rounds fails it when armour was
    // to be broken, and passes it otherwise.
    private int Evaluate()
    {
        IList<SimAgentSwapRule> rules = GetRulesForCurrentSequence();
        bool hasArmour = false;
        bool armourBroken = false;
        bool timeUp = false;
        foreach (SimAgentSwapRule rule in rules)
        {
            if (rule.Rule == SwapTriggerClause.HITS || rule.Rule == SwapTriggerClause.DAMAGE)
            {
                hasArmour = true;
                armourBroken |= rule.IsReached;
            }
            else
            {
                timeUp |= rule.IsReached;
            }
        }

        if (armourBroken || (timeUp && !hasArmour))
        {
            // With a HITS target of 3 and a ROUNDS target of 5, a tick after the third hit gives
            // 2, or 3 at the last sequence; five ticks with only two hits give 1.
            return NextSequenceAfter(_sequence) != _sequence ? 2 : 3;
        }
        return timeUp ? 1 : 0;
    }

    private int FirstSequence()
    {
        int first = int.MaxValue;
        foreach (SimAgentSwapRule rule in _rules)
        {
            if (rule.Sequence < first)
            {
                first = rule.Sequence;
            }
        }
        // No rules give sequence 0.
        return first == int.MaxValue ? 0 : first;
    }

    private int NextSequenceAfter(int sequence)
    {
        int next = int.MaxValue;
        foreach (SimAgentSwapRule rule in _rules)
        {
            if (rule.Sequence > sequence && rule.Sequence < next)
            {
                next = rule.Sequence;
            }
        }
        return next == int.MaxValue ? sequence : next;
    }
}
