namespace EvraNix.Chat.Rendering;

/// <summary>
/// One row of a rendered transcript.
/// </summary>
public abstract record TranscriptItem;
