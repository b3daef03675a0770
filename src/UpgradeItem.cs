/*
 * One stat row: it fills the bar, price and upgrade text, and at full level it hides the buy
 * button and shows MAX.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeItem : MonoBehaviour
{

    public Slider slider;
    public Text price_label;
    public GameObject button;
	public Text UpgradeText;
	
    public void SetValue(float percentage, int price, int value)
    {
        // The exact comparison works at maximum level, because n / n in float is exactly 1.
        if (percentage == 1)
        {
            button.SetActive(false);
			UpgradeText.text = "MAX";
        }
        else
        {
            button.SetActive(true);
			UpgradeText.text = "+" + value.ToString();
        }
        price_label.text = price.ToString();
        slider.value = percentage;
    }
}
