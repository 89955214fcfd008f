/*
 * Holds a text entry that pairs a localized string with a style, either given directly or by IDs
 * that Load later resolves from the shared item dictionary.
 */
using UnityEngine;

public class LocalizedText : LocalizedItem
{
    public LocalizedString data;
    private string dataID;
    public LocalizedBaseStyle style;
    private string styleID;

    public LocalizedText(string id, LocalizedString str, LocalizedBaseStyle txtStyle) : base(id)
    {
        data = str;
        style = txtStyle;
    }

    public LocalizedText(string id, string dID, string sID) : base(id)
    {
        dataID = dID;
        styleID = sID;
    }

    /// <summary>
    /// Fills only fields that are still null, and reports success only when both the string and the
    /// style have been found with the right types.
    /// </summary>
    public override bool Load(System.Collections.Generic.Dictionary<string, LocalizedItem> storage)
    {
        if (data == null && !string.IsNullOrEmpty(dataID) && storage.ContainsKey(dataID))
        {
            data = storage[dataID] as LocalizedString;
        }
        if (style == null && !string.IsNullOrEmpty(styleID) && storage.ContainsKey(styleID))
        {
            style = storage[styleID] as LocalizedBaseStyle;
        }
        return data != null && style !=null;
    }
}
