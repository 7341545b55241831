/*
 * Names the two axes a scroll list can use: vertical or horizontal.
 */
using UnityEngine;
public enum ScrollListAxis
{
    Vertical,
    Horizontal
}
