/// <summary>
/// Plain property bags with no logic: MusicItem carries a track's listing data and result fields,
/// and DanceStep one timed entry with a trigger time and duration.
/// </summary>
public class MusicItem
{
    /// <summary>
    /// Sets the three result fields to zero, which is also their default value.
    /// </summary>
    public MusicItem()
    {
        Eva = 0;
        Score = 0;
        Batter = 0;
    }

    public int ID { get; set; }
    public string Name { get; set; }
    public string Text { get; set; }
    public string Icon { get; set; }
    public string Action { get; set; }
    public int Version { get; set; }
    public int Diff { get; set; }
    public int Lev { get; set; }
    public int Eva { get; set; }
    public int Score { get; set; }
    public int Batter { get; set; }
    public string AryScore { get; set; }
}

public class DanceStep
{
    public DanceStep()
    { }
    public int ID { get; set; }
    public int Type { get; set; }
    public float TriggerTime { get; set; }
    public string Hold { get; set; }
    public string Step { get; set; }
    public float Duration { get; set; }
}
