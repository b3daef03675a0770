using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour {
    /// <summary>
    /// Ссылки на текстуру замочка
    /// </summary>
    public Sprite lvl_opened, lvl_completed;

    /// <summary>
    /// Родитель кнопок уровней, который занимается расположением блоков GridLayout
    /// </summary>
    public RectTransform Levels;

    /// <summary>
    /// Префаб кнопки уровня LvlButton.
    /// </summary>
    public LvlButton PrefabBtn;

    /// <summary>
    /// Префаб блока GridLayout
    /// </summary>
    public GridLayoutGroup PrefabBlock;

    /// <summary>
    /// Список кнопок
    /// </summary>
    public List<LvlButton> lvl_buttons;

    /// <summary>
    /// Кнопка вперед в меню выбора уровней
    /// </summary>
    public Button Forw;

    /// <summary>
    /// Кнопка назад в меню выбора уровней
    /// </summary>
    public Button Prew;

    [SerializeField]
    bool openAllLevels;
    /// <summary>
    /// Количество уровней
    /// </summary>
    [Header("CountLevels = StaticData.Maxlevel")]
    public int CountLevels = StaticData.MaxLevel;
    /// <summary>
    /// Количество кнопок в 1 блоке (влезает. Можно просто посчитать, если одну НЕ ПЕРЕРАСТЯНУТЬ).
    /// </summary>
    public int CountInGroup = 10;

    /// <summary>
    /// расстояние между соседними объектами/кнопкаами
    /// </summary>
    float Spacing;

    /// <summary>
    /// Массив позиций кнопок первого объекта.
    /// </summary>
    float[] buttonXposs;

    /// <summary>
    /// список блоков кнопок.
    /// </summary>
    public List<GameObject> Blocks;

    /// <summary>
    /// Индифекатор текущего блока.
    /// </summary>
    public int currentBlock;

    /// <summary>
    /// Вспомогательный GridLayout
    /// </summary>
    GridLayoutGroup GLG_Block;
    void Awake() {
        StaticData.Init();

        // The level count always follows StaticData.MaxLevel, whatever the Inspector says.
        CountLevels = StaticData.MaxLevel;
        // Первая кнопка и не перешли на следующий панель.
        Forw.interactable = true;
        Prew.interactable = false;

        lvl_buttons = new List<LvlButton>();

        // The first block is created before the loop and is the only one that starts visible.
        GLG_Block = Instantiate(PrefabBlock);
        GLG_Block.transform.SetParent(Levels);
        GLG_Block.transform.localScale = Vector3.one;
        GLG_Block.name = "Block_" + 1;
        GLG_Block.gameObject.SetActive(true);
        Blocks.Add(GLG_Block.gameObject); // первый добавляем явно.
        Vector2 Size = Levels.sizeDelta;
        GridLayoutGroup LayoutLevels = Levels.GetComponent<GridLayoutGroup>();
        Spacing = LayoutLevels.spacing.x;
        // Half of the spacing on each side, so the outer edges match the gap between blocks.
        LayoutLevels.padding.left = (int)Spacing / 2;
        LayoutLevels.padding.right = (int)Spacing / 2;
        int z = 1;
        for (int i = 1; i <= CountLevels; i++) {
            LvlButton nlb = Instantiate(PrefabBtn);
            nlb.transform.SetParent(GLG_Block.transform);
            nlb.transform.localScale = Vector3.one;
            nlb.Set(i);
            // A new block is opened after every CountInGroup buttons, but not after the last one:
            // with 30 levels and 10 per group that gives blocks 1 to 3 and no empty fourth block.
            if (i % CountInGroup == 0 && i != 0 && i != CountLevels) {
                z++;
                GLG_Block = Instantiate(PrefabBlock);
                GLG_Block.transform.SetParent(Levels);
                GLG_Block.transform.localScale = Vector3.one;
                GLG_Block.name = "Block_" + z;
                GLG_Block.gameObject.SetActive(false);
                Blocks.Add(GLG_Block.gameObject);
            }

            lvl_buttons.Add(nlb);
        }
        // кнопочки подключили. 
        Prew.onClick.AddListener(PrewClick);
        // Both buttons only fire the PrewClick ad hook; page switching goes through Swipe.
        Forw.onClick.AddListener(PrewClick);
    }

    /// <summary>
    /// Переключение блоков GridLayout
    /// </summary>
    /// <param name="dir">на 1 вперед на -1 назад.</param>
    public void Swipe(int dir) {

        // The modulo wraps forward past the last block back to 0; going back from 0 gives -1, so
        // callers depend on Prew being disabled on block 0.
        currentBlock += dir;
        currentBlock %= Blocks.Count;
        foreach (GameObject gm in Blocks) {
            gm.SetActive(false);
        }
        Blocks[currentBlock].SetActive(true); // изменили видимость блоков.
        Prew.interactable = (currentBlock != 0);
        Forw.interactable = !(currentBlock == Blocks.Count - 1);
    }


    /// <summary>
    /// Открыть уровни.
    /// </summary>
    public void OpenLevels() {
        Debug.Log("====> MenuController.OpenLevels");
        int itemQuantity;

        if (openAllLevels) {
            itemQuantity = CountLevels;
        } else {
            // Missions before the highest unlocked one are shown as completed; the highest itself
            // is marked open below.
            itemQuantity = StaticData.HigestLevel - 1;
        }

        for (int i = 0; i < itemQuantity; i++) {
            lvl_buttons[i].btn.interactable = true;
            lvl_buttons[i].GetComponent<Image>().sprite = lvl_completed;
        }

        // Expects HigestLevel to be at least 1 and no more than the number of buttons, or the
        // index is out of range.
        lvl_buttons[StaticData.HigestLevel-1].btn.interactable = true;
        lvl_buttons[StaticData.HigestLevel-1].GetComponent<Image>().sprite = lvl_opened;

        AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
        jc.CallStatic("showKds", "native", 1);

        // The call is wrapped so a missing Java class on a device does not stop the menu from
        // working.
        try
        {

            AndroidJavaClass easy = new AndroidJavaClass("com.ralvelio.addwatchvideo.AddMoreGame");
            easy.CallStatic("GetUserInfoRemove");
        }
        catch
        {
            Debug.Log("====> btnBackGetUserInfoAdd==catch");
        }
    }

    /// <summary>
    /// Загрузить уровень
    /// </summary>
    /// <param name="lvl">Индифекатор уровня</param>
    public void LoadLevel(int lvl)
    {
        Debug.Log("====> MenuController.LoadLevel");
        // The selected mission goes to StaticData before the game scene loads, because that scene
        // reads it in Awake.
        StaticData.MissionLevel = lvl;
        Loading.LoadLevel("game");

        AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
        jc.CallStatic("showKds", "native", 1);

        try
        {

            AndroidJavaClass easy = new AndroidJavaClass("com.ralvelio.addwatchvideo.AddMoreGame");
            easy.CallStatic("GetUserInfoRemove");
        }
        catch
        {
            Debug.Log("====> btnBackGetUserInfoAdd==catch");
        }
    }

    /// <summary>
    /// Удалить все данные
    /// </summary>
    [ContextMenu("Clear")]
    public void ClearData() {
        PlayerPrefs.DeleteAll();
    }


    void Update() {
        Input.GetKeyDown(KeyCode.Escape);
    }
    public void Quit()
    {
        Application.Quit();
    }

    public void PrewClick()
    {
        Debug.Log("====> MenuController.PrewClick");
        using AndroidJavaClass jc = new AndroidJavaClass("edu.Ka");
        jc.CallStatic("showKds", "native", 5);
    }
}
