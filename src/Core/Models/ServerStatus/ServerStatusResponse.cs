namespace Garmenix.Com.Models.ServerStatus;

/// <summary>
/// Server status given as a single bool Enabled, which reads false when unset.
/// </summary>
public class ServerStatusResponse
{
    public bool Enabled { get; set; }
}
