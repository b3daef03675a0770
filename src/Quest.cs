/*
 * Holds one quest's data: the action it needs, a key with a remaining count, an optional target
 * point with a radius, and a reward. The copy constructor clones a template so its count can be
 * run down without touching the template. ZoneReq and TotalReq derive whether a zone applies and
 * how many steps remain.
 */
using System;
using UnityEngine;

[Serializable]
public class Quest
{
    /// <summary>
    /// Kept out of serialization; the UI box is attached at run time by QuestControll.Init.
    /// </summary>
    [NonSerialized]
    public QuestGiverUi QuestGiverUi;

    public string description;
    public TaskAction action_req;
    public QuestKeyValuePair quest_key_value;
    public Transform point;
    public Transform takePoint;
    public float radius;
    public int reward;
    public bool correct_zone;

    public Quest()
    {
        action_req = TaskAction.Eat;
        quest_key_value = new QuestKeyValuePair();
        point = null;
        radius = 0;
        description = string.Empty;
        reward = 0;
    }

    /// <summary>
    /// Builds a fresh key/value pair but shares the Transforms, so decrementing the copy's count
    /// leaves the template's count as it was; correct_zone and QuestGiverUi keep their defaults.
    /// </summary>
    public Quest(Quest other)
    {
        action_req = other.action_req;
        quest_key_value = new QuestKeyValuePair(other.quest_key_value);
        point = other.point;
        takePoint = other.takePoint;
        radius = other.radius;
        description = other.description;
        reward = other.reward;
    }

    public Quest(string Description, TaskAction action, QuestKeyValuePair TasKey, Transform point, float Radius)
    {
        description = Description;
        action_req = action;
        quest_key_value = TasKey;
        this.point = point;
        radius = Radius;
    }

    public bool ZoneReq
    {
        // A zone applies only with both a point and a positive radius; a point with radius 0 means
        // no zone.
        get { return point != null && radius > 0; }
    }

    public int TotalReq
    {
        // This is the remaining count, not the starting one: it drops as quest_key_value.value is
        // decremented, and is 0 when there is no pair.
        get { return quest_key_value != null ? quest_key_value.value : 0; }
    }

    [Serializable]
    public class QuestKeyValuePair
    {
        public string quest_key;
        public int value;

        public QuestKeyValuePair(string task_key, int value)
        {
            quest_key = task_key;
            this.value = value;
        }

        public QuestKeyValuePair(QuestKeyValuePair other)
        {
            quest_key = other.quest_key;
            value = other.value;
        }

        public QuestKeyValuePair()
        {
            quest_key = string.Empty;
            value = 0;
        }
    }
}
