// Stand-in for the ironSource Unity plug-in (IronSource, IronSourceAdUnits, IronSourceError): no network, no ads drawn.
public class IronSource
{
    private static readonly IronSourceAgent agent = new IronSourceAgent();

    public static IronSourceAgent Agent
    {
        get { return agent; }
    }
}

public class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

/// <summary>
/// Only the description can be read here; the plug-in's error class also exposes the code.
/// </summary>
public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public string getDescription()
    {
        return description;
    }

    public override string ToString()
    {
        return code + " : " + description;
    }
}
