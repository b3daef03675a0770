/*
 * Keeps each stat's current and maximum value in two dictionaries keyed by StatType. Every write
 * to a current value is clamped into 0..max and announced through OnValueChanged. A stat the
 * constructor did not add throws KeyNotFoundException on any read or write. Max values change only
 * through SetMaxValue.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerStats
{
    Dictionary<StatType, int> current_values;
    Dictionary<StatType, int> max_values;

    /// <summary>
    /// Creates all six stats and starts each at its maximum.
    /// </summary>
    public PlayerStats(int max_hp, int max_hunger, int max_energy, int max_damage, int max_armor, int max_regenHp)
    {
        max_values = new Dictionary<StatType, int>();
        current_values = new Dictionary<StatType, int>();
        max_values.Add(StatType.health, max_hp);
        max_values.Add(StatType.hunger, max_hunger);
        max_values.Add(StatType.energy, max_energy);
        max_values.Add(StatType.damage, max_damage);
        max_values.Add(StatType.armor, max_armor);
        max_values.Add(StatType.regenHp, max_regenHp);
        
        current_values.Add(StatType.health, max_hp);
        current_values.Add(StatType.hunger, max_hunger);
        current_values.Add(StatType.energy, max_energy);
        current_values.Add(StatType.damage, max_damage);
        current_values.Add(StatType.armor, max_armor);
        current_values.Add(StatType.regenHp, max_regenHp);
    }
    /// <summary>
    /// Each entry becomes both the current and the max value, so all stats start full; only the
    /// given types exist.
    /// </summary>
    public PlayerStats(Dictionary<StatType, int> values)
    {
        max_values = new Dictionary<StatType, int>();
        current_values = new Dictionary<StatType, int>();
        foreach (var item in values)
        {
            current_values.Add(item.Key, item.Value);
            max_values.Add(item.Key, item.Value);
        }
    }
    /// <summary>
    /// Receives the stat type and its new, already clamped value.
    /// </summary>
    public event Action<StatType, int> OnValueChanged;
    public int this[StatType type]
    {
        get { return current_values[type]; }
        // Clamps to 0..max and raises OnValueChanged once.
        set
        {
            int clamped = Mathf.Clamp(value, 0, max_values[type]);

            current_values[type] = clamped;
            if (OnValueChanged != null)
                OnValueChanged(type, clamped);
        }
    }
    public int GetMaxValue(StatType type)
    {
        return max_values[type];
    }
    public int GetCurrentValue(StatType type)
    {
        return current_values[type];
    }
    public void SetMaxValue(StatType type, int value)
    {
        // Leaves the current value alone, so it can stay above a lowered max until the next write
        // to it.
        max_values[type] = value;
    }
    public void SetCurrentValue(StatType type, int value)
    {
        // Same clamp and event as the indexer setter.
        value = Mathf.Clamp(value, 0, max_values[type]);
        current_values[type] = value;
        if (OnValueChanged != null)
            OnValueChanged(type, value);
    }
    public void AddValue(StatType type, int value)
    {
        // Clamps the sum, not the delta: with current 8 and max 10, value 5 gives 10 and value -12
        // gives 0.
        value = Mathf.Clamp(current_values[type] + value, 0, max_values[type]);
        current_values[type] = value;
        if (OnValueChanged != null)
            OnValueChanged(type, value);
    }
    public void Incriment(StatType type)
    {
        // The event fires even when the clamp leaves the value unchanged at max.
        current_values[type] = Mathf.Clamp(current_values[type] + 1, 0, max_values[type]);
        if (OnValueChanged != null)
            OnValueChanged(type, current_values[type]);
    }
    public void Decriment(StatType type)
    {
        // At 0 the value stays 0 and OnValueChanged still fires.
        current_values[type] = Mathf.Clamp(current_values[type] - 1, 0, max_values[type]);
        if (OnValueChanged != null)
            OnValueChanged(type, current_values[type]);
    }
}
