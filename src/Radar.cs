/*
 * Draws a minimap. Each frame it turns to the player's yaw and places child Images, from the third
 * one on, at each NPC's offset from the player, coloured by hostility.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Radar: MonoBehaviour {

    public GameObject pull;
    List<Transform> pullAnimals;
    List<NPCBehaviour> npces;
    [SerializeField]
    private List<NPCBehaviour> questNPCes;
    private List<Transform> AddedNpc;
    public Image[] radarObjects;
    public GameObject questBots;
    private Transform playerTransform;
	// Use this for initialization
	void Start () {
        calpha = new Color(1, 1, 1, 0);
        // Looks up the player by the object name "Player" once, at Start.
        playerTransform = GameObject.Find("Player").transform;
        pullAnimals = new List<Transform>();
        // Images come in hierarchy order. Entries 0 and 1 are never used as blips, and botColor
        // leaves them null.
        radarObjects = GetComponentsInChildren<Image>();
        // Every NPCBehaviour present at Start counts as a quest NPC and is kept until it is
        // destroyed.
        questNPCes = FindObjectsOfType<NPCBehaviour>().ToList();
        botColor = new Image[radarObjects.Length];
        for (int i = 2; i < radarObjects.Length; i++)
        {
            botColor[i] = radarObjects[i];

        }
    }
	
    const float MAXR = 150f;
	// Update is called once per frame
	void Update () {

        angle = playerTransform.transform.rotation.eulerAngles.y;
        // Spins the radar around its z axis by the player's yaw, so the blip offsets stay
        // world-aligned while the map follows the player's heading.
        transform.rotation = Quaternion.Euler(0, 0, angle);


        // Every blip is made transparent first, so blips left unused this frame disappear.
        for (int i = 2; i < botColor.Length; i++)
        {
            botColor[i].color = calpha;

		}

        pullAnimals.Clear();

        npces = BotController.Instance.GetSpawnedObjects();
       
        foreach (NPCBehaviour npc in npces)
        {
            if (npc.gameObject.activeSelf)
            {
                pullAnimals.Add(npc.gameObject.transform);
            }
        }

        // Removes destroyed quest NPCs (Unity's null check) before they are appended to the
        // spawned list; inactive ones are then dropped.
        questNPCes.RemoveAll(npc => npc == null);
        npces.AddRange(questNPCes);
        npces.RemoveAll(npc => !npc.gameObject.activeSelf);


        //Radar/Quest NPCES graphics switch
        int counter = 2;
        foreach (NPCBehaviour npc in npces)
        {
            // Blips run out at botColor.Length, and any NPCs beyond that are not drawn.
            if (counter >= botColor.Length) break;
            Vector3 dist = npc.transform.position - playerTransform.position;
            // Only NPCs within a squared distance of 4950 (about 70.4 units) are drawn.
            if (dist.sqrMagnitude < 4950)
            {
                // Positive damage with agressive set shows red, positive damage without it shows
                // yellow, and zero or negative damage shows green. The blip object is renamed to
                // match.
                if (npc.damage > 0)
                {
                    if (npc.agressive)
                    {
                        botColor[counter].color = Color.red;
                        botColor[counter].name = string.Format("Enemy {0}", npc.name);

                    }
                    else
                    {
                        botColor[counter].color = Color.yellow;
                        botColor[counter].name = string.Format("Neutral {0}", npc.name);
                    }

                }
                    else
                {
                    botColor[counter].color = Color.green;
                    botColor[counter].name = string.Format("Friend {0}", npc.name);
                }
            }
            else
            {
                botColor[counter].color = calpha;
            }
            angle = playerTransform.rotation.eulerAngles.y;

            // The world x and z offsets map straight to the blip's local x and y with no scaling,
            // so one world unit equals one local UI unit.
            radarObjects[counter].transform.localPosition = new Vector3(dist.x, dist.z, 0);
            counter++;

        }
        if (AddedNpc!=null)
        {           
           

            // Objects added through AddToRadar fill the blips left after the NPCs and are always
            // drawn green when in range.
            foreach (Transform trans in AddedNpc)
            {

                if (counter >= botColor.Length) break;
                Vector3 dist = trans.position - playerTransform.position;
                if (dist.sqrMagnitude < 4950)
                {
                    
                        botColor[counter].color = Color.green;
                        botColor[counter].name = string.Format("Friend {0}", trans.name);              

                }
                else
                {
                    botColor[counter].color = calpha;
                    botColor[counter].name = string.Format("Clear");
                    }
                angle = playerTransform.rotation.eulerAngles.y;

                radarObjects[counter].transform.localPosition = new Vector3(dist.x, dist.z, 0);

                counter++;
            }
        }
    }
    Color calpha;
    float x;
    float y;
    float angle;
    Image[] botColor;

    /// <summary>
    /// Creates the list on first use; the same transform can be added more than once and then uses
    /// several blips.
    /// </summary>
    public void AddToRadar(Transform tObj)
    {
        if (AddedNpc == null)
        {
            AddedNpc = new List<Transform>();
        }
        AddedNpc.Add(tObj);
    }
}
