/*
 * A consumable world object that, when drunk or eaten, shows a floating popup with amounts read
 * from its stat list and then raises OnEat with itself. Neither method changes any stat itself.
 */
using UnityEngine;

using System;
public class Food : MonoBehaviour, IInterractable
{
    #region interface
    public virtual void Drink()
    {
        int ener = 0;
        // If several entries share the energy type, the last one wins; with none, the popup shows
        // 0.
        foreach (var item in values)
        {
            if (item.type == StatType.energy)
            {
                ener = item.value;
            }
        }


        // The popup is taken from the pool under the Popup key and returns itself there when its
        // flash ends.
        InGamePopup text = MonoPull.Instance.Pop("Popup").GetComponent<InGamePopup>();

        text.Show(transform.position + Vector3.up * 3f, Color.white, "Water +" + ener + " \n " , 1f);

        if (OnEat != null) OnEat(this);
    }

    public virtual void Eated()
    {

        int ener = 0;
        int hun = 0;

        foreach (var item in values)
        {
            if (item.type == StatType.energy)
            {
                ener = item.value;
            }
            if (item.type == StatType.hunger)
            {
                hun = item.value;
            }
        }


        InGamePopup text = MonoPull.Instance.Pop("Popup").GetComponent<InGamePopup>();

        text.Show(transform.position + Vector3.up * 3f, Color.white, "生命值 +" + ener + " \n 食物 +" + hun, 1f);

        if (OnEat != null) OnEat(this);

        


    }
    [SerializeField] protected InterractableType obj_interractable_type;
    public virtual InterractableType interractale_type { get { return obj_interractable_type; } }
    public MonoBehaviour GetMB() { return this; }
    #endregion
    #region events
    public event Action<Food> OnEat;



    #endregion

    [Header("Food info")]
    public StatValuePair[] values;

    [SerializeField] private FoodType type_of_food;
    public FoodType TypeOfFood { get { return type_of_food; } }

	public string[] task_key;
	public bool enable_to_eat = true;
}

/// <summary>
/// Holds one stat adjustment and is serializable, so the values array can be filled in the
/// Inspector.
/// </summary>
[Serializable]
public class StatValuePair
{
    public StatType type;
    public int value;
}
