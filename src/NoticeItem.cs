/// <summary>
/// Holds one notice's message, whether it triggers the acc count, and its penalty points.
/// </summary>
public class NoticeItem
{
    public string Message;
    public bool ShouldTriggerAccCount;
    public int PenaltyPoints;
    
    public NoticeItem(string message, bool triggerAccCount, int penaltyPoints)
    {
        Message = message;
        ShouldTriggerAccCount = triggerAccCount;
        PenaltyPoints = penaltyPoints;
    }
}
