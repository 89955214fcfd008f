/*
 * Serializable data for a graph of named destinations. Each LocatorDestination lists ToDestination
 * links, and each link names a target destination together with a list of prohibition trigger
 * names. foldOutOpen is marked NonSerialized, so it is not saved with the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocatorDestination
{
    [SerializeField] public string Name = string.Empty;

    [SerializeField]
    public List<ToDestination> ToDestinations = new List<ToDestination>();

    [NonSerialized] public bool foldOutOpen;

    public LocatorDestination(string name)
    {
        Name = name;
    }

    /// <summary>
    /// Leaves Name empty and ToDestinations as the empty list from the field initializers.
    /// </summary>
    private LocatorDestination()
    {
    }
}

[Serializable]
public class ToDestination
{
    [SerializeField] protected LocatorDestination destination;

    [SerializeField] protected List<string> prohibitionTriggers = new List<string>();

    public ToDestination(LocatorDestination dest, List<string> prohibit)
    {
        Destination = dest;

        // The list passed in is stored as given, replacing the initializer's empty list; a null
        // argument leaves the property null.
        ProhibitionTriggers = prohibit;
    }

    public LocatorDestination Destination
    {
        get { return destination; }
        set { destination = value; }
    }

    public List<string> ProhibitionTriggers
    {
        get { return prohibitionTriggers; }
        set { prohibitionTriggers = value; }
    }
}
