/// <summary>
/// The direction of a resource flow for analytics; spending light seeds is reported as Sink.
/// </summary>
public enum ResourceFlowType
{
    Sink,
    Source
}
