/*
 * Runs a step-by-step tutorial overlay. Show rebuilds the steps and displays the first. Each
 * OnClick closes the current step and advances; after the last step it completes the mission,
 * hides the overlay and resumes play. A step can place the popup and arrow, show an icon group,
 * and move a referenced UI object under the overlay so that object's own button advances the
 * tutorial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    public Text message;
    public RectTransform arrow;
    public RectTransform whale_menu;
    public RectTransform upgrages;
    public RectTransform window;
    public Button clicker;
    public RectTransform popup;

    [Header("pos: x, pos: y, rt: z")]
    public Vector3[] arrow_values;
    public Vector2[] popup_positions;
    public GameObject[] icons;

    List<TutorialStep> steps;
    int step;

    /// <summary>
    /// Records where ShowStep took the referenced object from, so ClosePreviousStep can return it
    /// to the same parent and order.
    /// </summary>
    Transform previous_parent;
    int previous_sibling_index;

    string[] messages = new string[]
    {
        "Tap map to open it. Tap quest button to see current objectives. Tap your avatar to open characteristics menu"
    };

    /// <summary>
    /// Only one step is built, and it shows no arrow, so a single OnClick finishes the tutorial.
    /// </summary>
    void InitSteps()
    {
        steps = new List<TutorialStep>();
        steps.Add(new TutorialStep
        {
            message = messages[0],
            show_arrow = false
        });
    }

    public void Show()
    {
        InitSteps();
        step = 0;
        gameObject.SetActive(true);
        ShowStep();
    }

    public void OnClick()
    {
        // Must run before step++ because it reads steps[step]. With one step, step goes from 0 to
        // 1, equals Count, and the mission completes.
        ClosePreviousStep();
        step++;
        if (step == steps.Count)
        {
            MainConroller.Instance.task_controller.CompleteMission();
            gameObject.SetActive(false);
            window.gameObject.SetActive(false);
            MainConroller.Instance.Play(true);
            return;
        }
        ShowStep();
    }

    void Update()
    {
    }

    void ShowStep()
    {
        var current = steps[step];
        message.text = current.message;
        // popup_position is (0,0) when a step sets none.
        popup.anchoredPosition = current.popup_position;

        arrow.gameObject.SetActive(current.show_arrow);
        if (current.show_arrow)
        {
            arrow.anchoredPosition = current.ArrowPosition;
            arrow.eulerAngles = current.ArrowRotation;
        }

        if (current.icons_parent != null)
        {
            current.icons_parent.SetActive(true);
        }

        if (current.refered_object != null)
        {
            previous_parent = current.refered_object.parent;
            previous_sibling_index = current.refered_object.GetSiblingIndex();
            current.refered_object.SetParent(transform);
            var button = current.refered_object.GetComponent<Button>();
            // The moved object's own button now advances the tutorial, and the general clicker is
            // disabled so only that button does.
            button.onClick.AddListener(OnClick);
            clicker.enabled = false;
        }
    }

    void ClosePreviousStep()
    {
        var current = steps[step];
        if (current.icons_parent != null)
        {
            current.icons_parent.SetActive(false);
        }

        if (current.refered_object != null)
        {
            // Returns the object to its saved parent and sibling index and removes the handler
            // added in ShowStep, so later clicks on it no longer advance the tutorial.
            current.refered_object.SetParent(previous_parent);
            current.refered_object.SetSiblingIndex(previous_sibling_index);
            var button = current.refered_object.GetComponent<Button>();
            button.onClick.RemoveListener(OnClick);
            clicker.enabled = true;
        }
    }

    class TutorialStep
    {
        public RectTransform refered_object;
        public GameObject icons_parent;
        public Vector2 popup_position;
        public string message = string.Empty;
        /// <summary>
        /// x and y give the arrow's anchored position and z its z rotation, so (100, -50, 90) gives
        /// position (100, -50) and rotation (0, 0, 90).
        /// </summary>
        public Vector3 arrow_value = Vector3.zero;
        public bool show_arrow = true;

        public Vector2 ArrowPosition
        {
            get { return new Vector2(arrow_value.x, arrow_value.y); }
        }

        public Vector3 ArrowRotation
        {
            get { return new Vector3(0, 0, arrow_value.z); }
        }
    }
}
