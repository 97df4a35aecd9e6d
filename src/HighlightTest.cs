/*
 * Editor buttons drive the WorldMapGlobe singleton to blink and fly to a named country or city,
 * log a city's index, or step through countries by index. The stepping runs as a coroutine that
 * loops until STOP is pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using WPM;

public class HighlightTest : MonoBehaviour
{
    #region Country


    [Button]
    private void HighlightHU()
    {
        int index = WorldMapGlobe.instance.GetCountryIndex("Hungary");
        WorldMapGlobe.instance.BlinkCountry(index,new Color(0, 0.2627451f, 0.5411765f), Color.clear, 5f, 0.5f);
        WorldMapGlobe.instance.FlyToCountry(index);
    }

    #endregion



    #region City

    [Button]
    private void HighlightCity()
    {
        int index = WorldMapGlobe.instance.GetCityIndex("Barcelona");
        WorldMapGlobe.instance.BlinkCity(index,new Color(0, 0.2627451f, 0.5411765f), Color.clear, 5f, 0.5f);
        WorldMapGlobe.instance.ToggleCityHighlight(index, Color.magenta, true);
        WorldMapGlobe.instance.FlyToCity(index); 
        // A copy of the scene object named MarkerPrefab is placed at the city's world position.
        Instantiate(GameObject.Find("MarkerPrefab"), WorldMapGlobe.instance.GetCityByIndex(index).gameObject.transform.position, Quaternion.identity);
    }

    public string city = "";
    [Button]
    private void PrintCityIndex()
    {
        // The trimmed text is written back to the field before the lookup.
        city=city.Trim();
        Debug.Log(WorldMapGlobe.instance.GetCityIndex(city));
    }
    
    #endregion


    public int index;
    [Button]
    private void HighlightIndex()
    {
        StartCoroutine(work());
    }  
    [Button]
    private void STOP()
    {
        // This ends the stepping loop. Pressing HighlightIndex twice starts two loops that each
        // advance index.
        StopAllCoroutines();
    }
    

    IEnumerator work()
    {
    
        while (true)
        {
            // The index advances before the first blink, so 5 shows 6 first; stopping leaves index
            // at the last country shown.
            index++;
            WorldMapGlobe.instance.BlinkCountry(index,new Color(0, 0.2627451f, 0.5411765f), Color.clear, 5f, 0.5f);
            WorldMapGlobe.instance.FlyToCountry(index,0.01f);
            yield return new WaitForSeconds(.85f);
        }
    }
}
