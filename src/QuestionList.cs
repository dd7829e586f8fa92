/*
 * Holds a list of Question objects in a class marked serializable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class QuestionList
{
    public List<Question> questions;
}
