// Stand-in for MicroPlumberd (not served here): what an event handler learns about an appended event.
namespace MicroPlumberd;

public sealed class Metadata(string streamId, DateTimeOffset created)
{
    /// <summary>The full stream name, <c>Category-&lt;id&gt;</c>.</summary>
    public string StreamName { get; } = streamId;

    /// <summary>Parses the id part of the stream name (everything after the first '-').</summary>
    public T StreamId<T>() where T : IParsable<T> => T.Parse(StreamName[(StreamName.IndexOf('-') + 1)..], null);

    /// <summary>When the event was appended.</summary>
    public DateTimeOffset? Created() => created;
}
