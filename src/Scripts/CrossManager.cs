/*
 * Keeps one registry of the map's Cross components, keyed by root location name, along with the
 * marker clips and marker sound that all crosses share. Each Cross copies Marker and MarkerMouse
 * from the instance and sets runMarker, and Update then holds the marker clip once its playhead
 * reaches the "end" label.
 */
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;

public class CrossManager : MonoBehaviour
{
    public MovieClipBehaviour Marker;
    public MovieClipBehaviour MarkerMouse;
    public SoundObject SoundMarker;
    public Dictionary<string, Cross> crosses = new Dictionary<string, Cross>();
    public bool runMarker;
    public bool runMarkerMouse;

    public static CrossManager instance = null;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            var temp = gameObject.GetComponentsInChildren<Cross>();
            foreach (var item in temp)
            {
                // When two children share a root name, the first one found stays in the dictionary
                // and later ones are left out.
                if (!crosses.ContainsKey(item.rootLocationName))
                {
                    crosses.Add(item.rootLocationName, item);
                }
            }
        }
    }

    void Update()
    {
        if (runMarker && ("end" == Marker.movieClip.currentLabel))
        {
            Marker.movieClip.gotoAndStop("end");
            runMarker = false;
            Marker.movieClip.stopAll();
        }
    }
}
