/*
 * Describes one mission: the action, a target key and how many, an optional zone from a point and
 * radius, a take point and a reward. TaskController copies a template Task and counts the pair's
 * value down to zero.
 */
using System;
using UnityEngine;

[Serializable]
public class Task
{
    public string description;
    public TaskAction action_req;
    public TaskKeyValuePair task_key_value;
    public Transform point;
    public Transform takePoint;
    public float radius;	// Радиус нашей точки.
	
    public int reward;

    public Task()
    {
        action_req = TaskAction.Eat;
        task_key_value = new TaskKeyValuePair();
        point = null;
        radius = 0;
        description = String.Empty;
        reward = 0;
    }
    
    /// <summary>
    /// task_key_value is a reference, so the copy shares the source's pair, and counting it down
    /// also lowers the template's value.
    /// </summary>
    public Task(Task other)
    {
        this.action_req = other.action_req;
        this.task_key_value = other.task_key_value;
        this.point = other.point;
        this.takePoint = other.takePoint;
        this.radius = other.radius;
        this.description = other.description;
        this.reward = other.reward;
    }
    
    public Task(string Description, TaskAction action, TaskKeyValuePair TasKey, Transform point,float Radius)
    {
        this.description = Description;
        this.action_req = action;
        this.task_key_value = TasKey;
        this.point = point;
        this.radius = Radius;
    }

    /// <summary>
    /// A zone applies only with a point and a positive radius.
    /// </summary>
    public bool ZoneReq
    {
        get
        {
            return (point != null && radius > 0f);
        }
    }

    /// <summary>
    /// Remaining count; a missing pair reads as 0, which Progress treats as done.
    /// </summary>
    public int TotalReq
    {
        get { 

            return (task_key_value != null) ? task_key_value.value : 0; 
        }
        
    }
    
    [Serializable]
    public class TaskKeyValuePair
    {
        public string task_key;
        public int value;

        public TaskKeyValuePair(string task_key, int value)
        {
            this.task_key = task_key;
            this.value = value;
        }
        public TaskKeyValuePair(TaskKeyValuePair other)
        {
            this.task_key = other.task_key;
            this.value = other.value;
        }

        public TaskKeyValuePair()
        {
            task_key = String.Empty;
            value = 0;
        }
    }
    
}
