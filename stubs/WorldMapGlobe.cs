// Stand-in for the globe-map asset, not the asset itself: no globe is drawn. It holds the countries
// and cities that whoever builds the scene fills, and logs and keeps by name what it would show.
using System.Collections.Generic;
using UnityEngine;

namespace WPM
{
    public class Place
    {
        public string name;
    }

    public class Country : Place { }

    public class City : Place
    {
        public GameObject gameObject;
    }

    public class WorldMapGlobe : MonoBehaviour
    {
        public static WorldMapGlobe instance;

        public List<Country> countries = new List<Country>();
        public List<City> cities = new List<City>();
        /// <summary>
        /// What the globe has shown, such as "FlyToCity Barcelona"; an index outside the list shows nothing.
        /// </summary>
        public readonly List<string> shown = new List<string>();

        void Awake() => instance = this;

        public int GetCountryIndex(string name) => countries.FindIndex(c => c.name == name);
        public int GetCityIndex(string name) => cities.FindIndex(c => c.name == name);
        public City GetCityByIndex(int index) => cities[index];

        public void BlinkCountry(int countryIndex, Color color1, Color color2, float duration, float blinkingSpeed) => Show("BlinkCountry", countries, countryIndex);
        public void BlinkCity(int cityIndex, Color color1, Color color2, float duration, float blinkingSpeed) => Show("BlinkCity", cities, cityIndex);
        public void ToggleCityHighlight(int cityIndex, Color color, bool highlighted) => Show(highlighted ? "HighlightCity" : "UnhighlightCity", cities, cityIndex);
        public void FlyToCountry(int countryIndex) => Show("FlyToCountry", countries, countryIndex);
        public void FlyToCountry(int countryIndex, float duration) => Show("FlyToCountry", countries, countryIndex);
        public void FlyToCity(int cityIndex) => Show("FlyToCity", cities, cityIndex);

        void Show(string what, IReadOnlyList<Place> places, int index)
        {
            if (index >= 0 && index < places.Count)
            {
                shown.Add(what + " " + places[index].name);
                Debug.Log(shown[shown.Count - 1]);
            }
        }
    }
}
