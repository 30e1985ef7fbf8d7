/// <summary>
/// Base for log outputs: Handle drops records below minLevel, then any whose combined filter
/// returns false, and passes the rest to the subclass's Emit. Subclasses can call Format, which by
/// default returns the record's raw message template, or a formatter assigned in its place.
/// </summary>
public abstract class LogHandler
{
    private LogFilter _filter;

    public LogHandler()
    {
        this.formatter = ((LogRecord record) => record.message);
        this.minLevel = 0;
    }

    public LogFormatter formatter { get; set; }
    public int minLevel { get; set; }

    public void AddFilter(LogFilter filter)
    {
        this._filter += filter;
    }

    public void RemoveFilter(LogFilter filter)
    {
        this._filter -= filter;
    }

    public void Handle(LogRecord record)
    {
        if (record.level < this.minLevel)
        {
            return;
        }
        if (this._filter != null && !this._filter(record))
        {
            return;
        }
        this.Emit(record);
    }

    protected abstract void Emit(LogRecord record);

    protected string Format(LogRecord record)
    {
        return this.formatter(record);
    }
}
