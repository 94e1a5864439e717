/// <summary>
/// An analytics event: its id, and its public fields as the JSON data (DataAnalyzeManager).
/// </summary>
public interface DataEvent
{
    int EventId();
}
