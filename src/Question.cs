/// <summary>
/// One entry of QuestionList. Serializable so JsonUtility reads it as part of the list; no script
/// reads its contents, so it has no fields yet.
/// </summary>
[System.Serializable]
public class Question
{
}
