/*
 * Scene singleton that turns on background objects: one chosen by fruit type index, or fog
 * instead, and one feeding background chosen by level.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundSwitcher : BaseSceneManager<BackgroundSwitcher>
{

    [SerializeField] private List<GameObject> backgrounds;
    [SerializeField] private List<GameObject> feedingBackgrounds;
    [SerializeField] private GameObject fog;

    private void Awake()
    {
        float a = (float)Screen.height / (float)Screen.width;
        if (a > 2f)
        {
            // Screens taller than 2:1 get scaled up by 812/667, about 1.22.
            transform.localScale = Vector3.one * 812f / 667f;
        }
    }

    /// <summary>
    /// Sets the background by fruit.
    /// </summary>
    /// <param name="fruit">Fruit.</param>
    public void SetBackground(Level.FruitType fruit, bool isFog)
    {
        if(isFog)
        {
            fog.SetActive(true);
        }
        else
        {
            for (int i = 0; i < backgrounds.Count; i++)
            {
                // Only the entry whose index equals the enum value is enabled; nothing is disabled
                // here.
                if (i == (int)fruit) backgrounds[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Sets the feeding level background by pinguins level
    /// </summary>
    /// <param name="level"></param>
    public void SetFeedingLevelBackground(int level)
    {
        foreach (var x in feedingBackgrounds) x.SetActive(false);

        for (int i = 0; i < feedingBackgrounds.Count; i++)
        {
            // Level wraps by list size; with 3 backgrounds, level 7 picks index 1. An empty list
            // runs no loop and shows nothing.
            if (i == level % feedingBackgrounds.Count) feedingBackgrounds[i].SetActive(true);
        }
    }

}
