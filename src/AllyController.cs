/*
 * Restores the player's herd at scene start. Some mission levels grant a fixed number of allies
 * from the start of the list, saved tamed indices are added, and then ChildCount babies are made.
 * Tamed indices are saved as a comma-separated string under "TamedAllies" whenever any ally is
 * tamed. Herd allies are lined up behind and beside the player, with children placed further back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class AllyController : MonoBehaviour
{
    public List<Ally> allies;

    readonly char[] separator = new char[] { ',' };

    public void Init()
    {
        int i = 0;
        int[] tamedAllies = GetTamedAlliesID();

        PlayerController player = MainConroller.Instance.player;
        Transform player_trasform = player.transform;

        // These mission levels start the herd with the first 2, 5 or 6 list entries.
        if (StaticData.MissionLevel == 5 || StaticData.MissionLevel == 11 || StaticData.MissionLevel == 14 ||
            StaticData.MissionLevel == 19 || StaticData.MissionLevel == 21)
            for (int j = 0; j < 2; j++)
            {
                allies[j].AddToHerd();
            }


        if (StaticData.MissionLevel == 16 || StaticData.MissionLevel == 25)
            for (int j = 0; j < 5; j++)
            {
                allies[j].AddToHerd();
            }

        if (StaticData.MissionLevel == 30)
            for (int j = 0; j < 6; j++)
            {
                allies[j].AddToHerd();
            }

        // Saved numbers are list positions, so reordering the allies list changes which allies are
        // restored.
        if (tamedAllies != null)
            for (int j = 0; j < tamedAllies.Length; j++)
            {
                if (!allies[tamedAllies[j]].ally)
                    allies[tamedAllies[j]].AddToHerd();
            }

        List<Ally> childs = new List<Ally>();

        for (int j = 0; j < StaticData.ally_info.ChildCount; j++)
        {
            childs.Add(player.MakeBaby(allies[j]));
        }


        foreach (var ally in allies)
        {
            // This is subscribed after the restoring AddToHerd calls, so restoring does not
            // trigger a save.
            ally.OnTame += (obj) =>
            {
                SaveTamedAlliedID();
            };
   
            if (ally.ally) 
                ally.transform.position = player_trasform.position + player_trasform.forward * -2 + player_trasform.right * ((i += 1) - 3) * 1 + Vector3.up;
        }

        i = 0;

        foreach (var child in childs)
        {
            // Children go 50 units behind the player, at 0, 10, 20 and so on units to the right.
            child.transform.position = player_trasform.position + player_trasform.forward * -50 + player_trasform.right * ((i += 1) - 1) * 10;
        }
    }


    int[] GetTamedAlliesID()
    {
        string tamedAllies = PlayerPrefs.GetString("TamedAllies", string.Empty);

        if (tamedAllies == string.Empty)
            return null;

        string[] array = tamedAllies.Split(separator);
        int[] intArray = array.Select(int.Parse).ToArray();

        return intArray;
    }


    void SaveTamedAlliedID()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < allies.Count; i++)
        {
            if (allies[i].ally)
            {
                sb.Append(i);
                sb.Append(separator);
            }

        }

        // Drops the trailing comma, so indices 0 and 2 save as "0,2".
        sb.Remove(sb.Length - 1, 1);

        PlayerPrefs.SetString("TamedAllies", sb.ToString());
    }

    [ContextMenu("ClearAllyData")]
    public void ClearAllyData()
    {
        PlayerPrefs.SetString("TamedAllies", string.Empty);
        PlayerPrefs.SetInt("ChildCount", 0);
        PlayerPrefs.SetInt("AllyCount", 0);
    }

    [ContextMenu("MaxAllies")]
    public void MaxAllies()
    {
        PlayerPrefs.SetString("TamedAllies", "0,1,2,3,4");
        PlayerPrefs.SetInt("ChildCount", 3);
        PlayerPrefs.SetInt("AllyCount", 5);

    }
}
