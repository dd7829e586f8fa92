/*
 * Serializable pair linking a name string to a Sprite, editable in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class ImageMapping
{
    public string imageName;
    public Sprite sprite;
}
