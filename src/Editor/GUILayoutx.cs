using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEditor;


/// <summary>
/// Набор дополнительных контролов
/// </summary>
public class GUILayoutx
{
    /// <summary>
    /// Делегат, срабатывающий при двойном нажатии
    /// </summary>
    public delegate void DoubleClickCallback(int index);

    #region Rectangular Selection List
    /// <summary>
    /// Тупо выбрать значение из списка 
    /// </summary>
    /// <param name="selected">Выбранное значение</param>
    /// <param name="list">Список</param>
    /// <returns></returns>
    public static int SelectionList(int selected, GUIContent[] list)
    {
        // The string is converted to the GUIStyle of that name in the current GUI skin.
        return SelectionList(selected, list, "List Item", null);
    }

    /// <summary>
    /// Тупо выбрать значение из списка 
    /// </summary>
    /// <param name="selected">Выбранное значение</param>
    /// <param name="list">Список</param>
    /// <param name="elementStyle">Стиль списка</param>
    /// <returns></returns>
    public static int SelectionList(int selected, GUIContent[] list, GUIStyle elementStyle)
    {
        return SelectionList(selected, list, elementStyle, null);
    }

    /// <summary>
    /// Написать то, что надо делать после 2-го клика
    /// </summary>
    /// <param name="selected"></param>
    /// <param name="list"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static int SelectionList(int selected, GUIContent[] list, DoubleClickCallback callback)
    {
        return SelectionList(selected, list, "List Item", callback);
    }

    /// <summary>
    /// Сам контрол - отобразить список, который можно выбирать лишь 1 элемент
    /// </summary>
    /// <param name="selected"></param>
    /// <param name="list"></param>
    /// <param name="elementStyle"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static int SelectionList(int selected, GUIContent[] list, GUIStyle elementStyle, DoubleClickCallback callback)
    {
        // Runs once per IMGUI event. GetRect is called for every item in every event, so Layout
        // and Repaint get the same rects. MouseDown selects the item and consumes the event. A
        // double click arrives as MouseUp with clickCount 2. The return value is the possibly
        // changed selection.
        for (int i = 0; i < list.Length; i++)
        {
            // Запросить место для элемента списка
            Rect position = GUILayoutUtility.GetRect(list[i], elementStyle);

            // Определить, нажали ли мы по элементу
            bool pressed = position.Contains(Event.current.mousePosition);

            // Если мы жмякнули - выбрать его
            if (pressed && Event.current.type == EventType.MouseDown)
            {
                selected = i;
                Event.current.Use();
            }
            // Мы кликнули 2 раза?
            else if (pressed && callback != null &&
                        Event.current.type == EventType.MouseUp &&
                            Event.current.clickCount == 2)
            {
                // если обработчик есть - вызвать
                if (callback != null)
                {
                    callback(i);
                }

                Event.current.Use();
            }
            // если это отрисовка то
            else if (Event.current.type == EventType.Repaint)
            {
                // Hover follows the mouse, and the on state marks the selected item.
                elementStyle.Draw(position, list[i], pressed, false, i == selected, false);
            }
        }

        return selected;
    }

    /// <summary>
    /// Тупо выбрать значение из списка 
    /// </summary>
    /// <param name="selected">Выбранное значение</param>
    /// <param name="list">Список</param>
    /// <returns></returns>
    public static int SelectionList(int selected, string[] list)
    {
        return SelectionList(selected, list, "List Item", null);
    }

    /// <summary>
    /// Тупо выбрать значение из списка 
    /// </summary>
    /// <param name="selected">Выбранное значение</param>
    /// <param name="list">Список</param>
    /// <param name="elementStyle">Стиль списка</param>
    /// <returns></returns>
    public static int SelectionList(int selected, string[] list, GUIStyle elementStyle)
    {
        return SelectionList(selected, list, elementStyle, null);
    }

    /// <summary>
    /// Написать то, что надо делать после 2-го клика
    /// </summary>
    /// <param name="selected"></param>
    /// <param name="list"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static int SelectionList(int selected, string[] list, DoubleClickCallback callback)
    {
        return SelectionList(selected, list, "List Item", callback);
    }

    /// <summary>
    /// Сам контрол - отобразить список, который можно выбирать лишь 1 элемент
    /// </summary>
    /// <param name="selected"></param>
    /// <param name="list"></param>
    /// <param name="elementStyle"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static int SelectionList(int selected, string[] list, GUIStyle elementStyle, DoubleClickCallback callback)
        {
        for (int i = 0; i < list.Length; i++)
        {
            // Запросить место для элемента списка
            Rect position = GUILayoutUtility.GetRect(new GUIContent(list[i]), elementStyle);

            // Определить, нажали ли мы по элементу
            bool pressed = position.Contains(Event.current.mousePosition);

            // Если мы жмякнули - выбрать его
            if (pressed && Event.current.type == EventType.MouseDown)
            {
                selected = i;
                Event.current.Use();
            }
            // Мы кликнули 2 раза?
            else if (pressed && callback != null &&
                        Event.current.type == EventType.MouseUp &&
                            Event.current.clickCount == 2)
            {
                // если обработчик есть - вызвать
                if (callback != null)
                {
                    callback(i);
                }

                Event.current.Use();
            }
            // если это отрисовка то
            else if (Event.current.type == EventType.Repaint)
            {
                // Unlike the GUIContent overload, this one passes the selection as the hover flag,
                // with active and on always set.
                elementStyle.Draw(position, list[i], i == selected, true, true, false);
            }

        }

        return selected;
    }
    #endregion

    #region MultipleSelectionList
    /// <summary>
    /// states runs parallel to list and must be at least as long. Each item's style comes from
    /// ReColorLevel, replacing elementStyle. Returns true when the mouse is over an item, or when a
    /// MouseDown elsewhere cleared the selection.
    /// </summary>
    public static bool SelectionList(ref bool[] states, string[] list, GUIStyle elementStyle, DoubleClickCallback callback, ref Dictionary<LevelsManager.Level.KilledState_ForEditor, GUIStyle> styles)
    {
        if (states == null)
        {
            return false;
        }

        if (list == null)
        {
            return false;
        }

        // The last selected index is the shift anchor. Example: states [F,T,F,T] with a
        // shift-click on 0 selects items 0..3.
        int pressedID = -1;
        for (int count = 0; count < states.Length; ++count)
        {
            if (states[count])
            {
                pressedID = count;
            }
        }

        bool mouseHovering = false;

        for (int i = 0; i < list.Length; i++)
        {
            elementStyle = ReColorLevel(list[i], ref styles);

            // Запросить место для элемента списка
            Rect position = GUILayoutUtility.GetRect(new GUIContent(list[i]), elementStyle);
            
            // Определить, нажали ли мы по элементу
            // check if mouse hovering any list element - so we can oeprate all multiple selections
            // 1) Clear all selection checkboxes if less than 2 were chosen
            // 2) create selection
            // 3) shift get region from last chosen element to current 
            bool pressed = position.Contains(Event.current.mousePosition);
            if (pressed)
            {
                mouseHovering = true;
            }

            // Если мы жмякнули - выбрать его
            if (pressed && Event.current.type == EventType.MouseDown)
            {
                // Only the left button changes the selection, but a press with any button is
                // consumed.
                if (Event.current.button == 0)
                {

                    // No selected element 
                    if ((pressedID == -1) || (!Event.current.shift))
                    {
                        // 1) Clear all selection
                        for (int iter = 0; iter < states.Length; ++iter)
                        {
                            states[iter] = false;
                        }

                        pressedID = i;
                        states[i] = true;
                    }
                    else if (Event.current.shift)
                    {
                        // Shift-click replaces the selection with the inclusive range between the
                        // anchor and the clicked item. Example: anchor 5 and a click on 2 select
                        // 2..5.
                        for (int iter = 0; iter < states.Length; ++iter)
                        {
                            states[iter] = false;
                        }

                        if (pressedID < i)
                        {
                            for (int iter = pressedID; iter <= i; ++iter)
                            {
                                states[iter] = true;
                            }
                        }
                        else
                        {
                            for (int iter = i; iter <= pressedID; ++iter)
                            {
                                states[iter] = true;
                            }
                        }
                    }
                }

                Event.current.Use();
            }
            // Мы кликнули 2 раза?
            else if (pressed && callback != null &&
                        Event.current.type == EventType.MouseUp &&
                            Event.current.clickCount == 2)
            {
                // если обработчик есть - вызвать
                if (callback != null)
                {
                    callback(i);
                }

                Event.current.Use();
            }
            // если это отрисовка то
            else if (Event.current.type == EventType.Repaint)
            {
                elementStyle.Draw(position, list[i], states[i], true, true, false);
            }

        }

        // A MouseDown over none of the items clears every selection.
        if (!mouseHovering && Event.current.type == EventType.MouseDown)
        {
            for (int count = 0; count < states.Length; ++count)
                states[count] = false;

            return true;
        }

        return mouseHovering;
    }

    /// <summary>
    /// The level is looked up by its displayed name. Unknown names get a default style.
    /// </summary>
    static GUIStyle ReColorLevel(string nameFromList, ref Dictionary<LevelsManager.Level.KilledState_ForEditor, GUIStyle> styles)
    {
        LevelsManager.Level lev = GlobalsBridge.Instance.LevelsManager.GetLevelForEditor(nameFromList);
        
        if (lev != null)
        {
            return ReColorLevel(ref lev, ref styles, lev.killedState_ForEditor);
        }
        else
        {
            return new GUIStyle();
        }
    }

    static GUIStyle ReColorLevel(ref LevelsManager.Level lev, ref Dictionary<LevelsManager.Level.KilledState_ForEditor, GUIStyle> styles, LevelsManager.Level.KilledState_ForEditor KillState)
    {
        if (lev != null)
        {
            // styles must hold a key for every KilledState_ForEditor value, or the Dictionary
            // indexer throws KeyNotFoundException.
            return styles[KillState];
        }
        else
        {
            return new GUIStyle();
        }
    }
    #endregion
}
