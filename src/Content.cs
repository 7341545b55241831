/*
 * Holds one menu page's scroll list and buttons, and in Awake sets that list to vertical with one
 * slot per button.
 */
using System.Collections.Generic;
using UnityEngine;

public class Content : MonoBehaviour
{
    [SerializeField]
    ScrollList _scrollList;
    public ScrollList ScrollList { get { return _scrollList; } }

    [SerializeField]
    List<ContentButtons> buttons;
    public List<ContentButtons> Buttons { get { return buttons; } }

    void Awake()
    {
        _scrollList.SetListVariables(ScrollListAxis.Vertical, buttons.Count);
    }
}
