/// <summary>
/// A work item queued on the thread pool; state is the item's index.
/// </summary>
public interface IValueSink
{
    void Accept(object state);
}
