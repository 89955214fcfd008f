/*
 * Defines the two kinds of journal entry: a picture chosen by sprite id, and a text block. Both
 * are serializable objects that journal notes wrap and store. Each constructor sets Type, so code
 * holding only the base type can tell the two apart. The text object can take its string and style
 * from the current localization by key, and it keeps the last result in its own fields.
 */
using System;
using UnityEngine;

/// <summary>
/// Класс, описывающий необходимую информацию для отрисовки картинки на экране.
/// </summary>
[Serializable]
public class PictureJournalObject : IJournalObject
{
    [SerializeField]
    public int spriteId = -1;

    public PictureJournalObject()
    {
        Type = JournalManager.JournalNote.JOURNAL_OBJECT_TYPE.PICTURE;
    }

    public override Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, Vector3.zero);
    }

    public override JournalManager.JournalNote.JOURNAL_OBJECT_TYPE GetJournalType()
    {
        return Type;
    }
}

[Serializable]
public class TextJournalObject : IJournalObject
{
    [SerializeField]
    protected bool localized = false;
    [SerializeField]
    protected string text = string.Empty;
    protected string fontItem = "JournalText";
    [SerializeField]
    protected string localizedParameter = string.Empty;

    public TextJournalObject()
    {
        Type = JournalManager.JournalNote.JOURNAL_OBJECT_TYPE.TEXT;
    }

    public string FontItem
    {
        get
        {
            // When the object is localized and a localization is loaded, the style id of the entry
            // keyed by localizedParameter replaces the stored fontItem. Otherwise the last stored
            // value is returned, which starts as "JournalText".
            if ((Localized) && (GlobalsBridge.Instance.LocalizationManager.CurLocalization != null))
            {
                LocalizedString testItem = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem<LocalizedString>(localizedParameter);
                if (testItem != null)
                    fontItem = testItem.styleID;

            }
            return fontItem;
        }
    }

    public string Text
    {
        get
        {
            // Same lookup as FontItem: a found entry overwrites the stored text, so the field
            // keeps the latest translation. A missing key leaves the earlier text in place.
            if ((Localized) && (GlobalsBridge.Instance.LocalizationManager.CurLocalization != null))
            {
                LocalizedString testItem = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem<LocalizedString>(localizedParameter);
                if (testItem != null)
                    text = testItem.text;
            }

            return text;
        }
        set { text = value; }
    }

    public bool Localized
    {
        get { return localized; }
        // Changing the mode clears the text first, so neither a literal string nor an old
        // translation carries over. Setting the same value does nothing.
        set { if (value != localized) { Text = string.Empty; localized = value; } }
    }

    public string LocalizsedParameter
    {
        get { return localizedParameter; }
        set { localizedParameter = value; }
    }

    public override Bounds GetBounds()
    {
        return new Bounds(Vector3.zero, Vector3.zero);
    }

}
